/*
 * A node in a graph of menu states, linked to its neighbouring nodes by command strings. Successor
 * and predecessor links are stored in dictionaries keyed by node and sorted by state ID, with each
 * edge's command string as the value. Parent, visited flag and distance from root hold per-search
 * traversal state. ResetGraphAttributes clears that state so a fresh search can refill it through
 * the setters and IncrementDistanceFromRoot.
 */
using System;
using System.Collections.Generic;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    public class MenuStateNode : AbstractMenuState, IComparable<MenuStateNode>
    {
        /// <summary>
        /// Outgoing edges: each key is a target node and its value is the command that leads there.
        /// Keys are ordered by CompareTo, so two node objects with the same state ID share one
        /// entry.
        /// </summary>
        public SortedDictionary<MenuStateNode, string> m_successors = new SortedDictionary<MenuStateNode, string>();
        public SortedDictionary<MenuStateNode, string> m_predecessors = new SortedDictionary<MenuStateNode, string>();
        /// <summary>
        /// Set during a search to the node this one was reached from, so a path can be followed
        /// back to the start.
        /// </summary>
        private MenuStateNode m_parent;
        private bool m_isNodeVisited;
        private int m_distanceFromRoot;
        private bool m_isEnabled = true;

        public MenuStateNode Parent
        {
            get
            {
                return m_parent;
            }
            set
            {
                m_parent = value;
            }
        }

        public bool IsVisited
        {
            get { return m_isNodeVisited; }
            set
            {
                m_isNodeVisited = value;
            }
        }

        public bool IsEnabled
        {
            get { return m_isEnabled; }
            set
            {
                m_isEnabled = value;
            }
        }

        public int DistanceFromRoot
        {
            get
            {
                return m_distanceFromRoot;
            }
            set
            {
                m_distanceFromRoot = value;
            }
        }

        public MenuStateNode(int stateID) : base()
        {
            m_stateID = stateID;
        }

        /// <summary>
        /// Orders nodes by state ID alone. For example, node 3 compared with node 7 gives -1, and
        /// two separate objects that both have ID 5 give 0.
        /// </summary>
        public int CompareTo(MenuStateNode other)
        {
            int compResult = 0; //0 == equal
            if (this.m_stateID > other.GetID())
            {
                compResult = 1; //1 == greater
            }
            else if (this.m_stateID < other.GetID())
            {
                compResult = -1; //-1 == less than
            }
            return compResult;
        }

        public override int GetID()
        {
            return m_stateID;
        }

        /// <summary>
        /// If a node with the same state ID is already present, its existing command is kept and
        /// the new one is ignored, instead of Add throwing on a duplicate key.
        /// </summary>
        public virtual void AddPredecessor(MenuStateNode state, string cmd)
        {
            if (!m_predecessors.ContainsKey(state))
            {
                m_predecessors.Add(state, cmd);
            }
        }

        public virtual void AddSuccessor(MenuStateNode state, string cmd)
        {
            if (!m_successors.ContainsKey(state))
            {
                m_successors.Add(state, cmd);
            }
        }

        public bool ContainsSuccessors()
        {
            return m_successors.Count > 0;
        }

        public bool ContainsPredecessors()
        {
            return m_predecessors.Count > 0;
        }

        public bool ContainsSuccessor(MenuStateNode successor)
        {
            return m_successors.ContainsKey(successor);
        }

        /// <summary>
        /// Each access returns a new enumerator, which yields successors in ascending state ID
        /// order.
        /// </summary>
        public IEnumerator<MenuStateNode> SuccessorIterator
        {
            get {
                return m_successors.Keys.GetEnumerator();
            }
        }

        public IEnumerator<MenuStateNode> PredecessorIterator
        {
            get {
                return m_predecessors.Keys.GetEnumerator();
            }
        }

        /// <summary>
        /// Scans the successors in ID order and returns the first one whose ID matches, or null if
        /// none does.
        /// </summary>
        public MenuStateNode GetSuccessor(int id)
        {
            MenuStateNode succ = null;
            IEnumerator<MenuStateNode> succ_iter = this.SuccessorIterator;
            while (succ_iter.MoveNext())
            {
                if (succ_iter.Current.GetID() == id)
                {
                    succ = succ_iter.Current;
                    break;
                }
            }
            return succ;
        }

        /// <summary>
        /// Returns an empty string when the node is not a successor, rather than throwing
        /// KeyNotFoundException.
        /// </summary>
        public string GetSuccessorValue(MenuStateNode succId)
        {
            if (!m_successors.ContainsKey(succId))
                return string.Empty;
            return m_successors[succId];
        }

        public string GetPredecessorValue(MenuStateNode succId) 
        {
            if (!m_predecessors.ContainsKey(succId))
                return string.Empty;
            return m_predecessors[succId];
        }

        public void RemoveSuccessor(MenuStateNode successor)
        {
            if (m_successors.ContainsKey(successor))
                m_successors.Remove(successor);
        }

        /// <summary>
        /// Restores traversal state to its starting values: distance 0, not visited and no parent.
        /// </summary>
        public void ResetGraphAttributes()
        {
            m_distanceFromRoot = 0;
            m_isNodeVisited = false;
            m_parent = null;
        }

        public void IncrementDistanceFromRoot()
        {
            m_distanceFromRoot++;
        }
    }
}
