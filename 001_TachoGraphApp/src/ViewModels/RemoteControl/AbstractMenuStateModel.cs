/*
 * Declares the contract for a container of menu states held in a SortedSet ordered by
 * AbstractMenuState.CompareTo. It covers add, remove, count, iteration, lookup by nullable integer
 * or string ID, and a LoadModel step that returns a bool.
 */
using System;
using System.Collections.Generic;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    public abstract class AbstractMenuStateModel
    {
        public SortedSet<AbstractMenuState> m_menuStatesList;

        public abstract void AddMenuState(AbstractMenuState state);
        public abstract AbstractMenuState GetMenuState(Int32? id);
        public abstract AbstractMenuState GetMenuState(string id);
        public abstract IEnumerator<AbstractMenuState> Iterator { get; }
        public abstract int CountMenus();
        public abstract void RemoveMenu(AbstractMenuState state);
        public abstract SortedSet<AbstractMenuState> MenuList
        {
            get;
        }
        public abstract bool LoadModel();
    }
}
