/*
 * Builds a graph of menu states from the embedded XML resource menu_state_model_data.xml. Each
 * child of the root element describes one state through a state_id element, a successors element
 * and a predecessors element. States are identified by hex ids and created the first time any of
 * these mentions them, so a successor may exist before its own element is read. Edges are added to
 * MenuStateNode objects together with the button command string that moves between the two states.
 * LoadModel must run before lookups, and it loads only into an empty graph.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{
	public class MenuStateGraph : AbstractMenuStateModel
	{
		private const string STATE_ID_TAG = "state_id";
		private const string STATE_SUCCESSORS_TAG = "successors";
		private const string STATE_PREDECESSOR_TAG = "predecessors";
		private const string STATE_SUCCESSORS_COUNT_TAG = "suc_count";
		private const string STATE_SUCCESSORS_PREFIX_TAG = "suc";
		private const string STATE_PREDECESSOR_COUNT_TAG = "pred_count";
		private const string STATE_PREDECESSOR_PREFIX_TAG = "pred";

		public MenuStateGraph()
		{

			// SortedSet orders states by AbstractMenuState's comparison, and Add ignores a state
			// the set treats as equal to one already stored.
			m_menuStatesList = new SortedSet<AbstractMenuState>();
		}

		public override void AddMenuState(AbstractMenuState state)
		{
			m_menuStatesList.Add(state);
		}
		/// <summary>
		/// Linear scan that stops at the first state whose ID matches and returns null when none
		/// does. Every stored state is cast to MenuStateNode, so storing any other subtype makes
		/// the cast throw.
		/// </summary>
		public override AbstractMenuState GetMenuState(int? id)
		{
			var enumeate = m_menuStatesList.GetEnumerator();
			MenuStateNode foundState = null;
			while (enumeate.MoveNext() && foundState == null)
			{
				foundState = (MenuStateNode)enumeate.Current;
				if (foundState.GetID() != id)
				{
					foundState = null;
				}
			}
			return foundState;

		}
		public override AbstractMenuState GetMenuState(string id)
		{
			// The id is read as hex: "1A" looks up state 26, and a non-hex string throws
			// FormatException.
			return GetMenuState(Convert.ToInt32(id, 16));
		}
		public override int CountMenus()
		{
			return m_menuStatesList.Count;
		}
		public override void RemoveMenu(AbstractMenuState state)
		{
			m_menuStatesList.Remove(state);

		}
		public override SortedSet<AbstractMenuState> MenuList
		{
			get
			{
				return m_menuStatesList;

			}
		}
		public override IEnumerator<AbstractMenuState> Iterator
		{
			get
			{
				return m_menuStatesList.GetEnumerator();
			}

		}
		public override bool LoadModel()
		{
			bool loadSuccess = false;




			// A graph that already holds states is not reloaded and false is returned. After an
			// attempted load, true is returned even when parsing threw, in which case the states
			// built so far remain.
			if (m_menuStatesList.Count == 0)
			{


				MenuStateNode node = null;



				try
				{
					using (System.IO.Stream stream = typeof(MenuStateGraph).GetTypeInfo().Assembly.GetManifestResourceStream("TachoGraphApp.XML.menu_state_model_data.xml"))
					{
						XmlDocument xdoc = new XmlDocument();
						xdoc.Load(stream);
						var xroot = xdoc.DocumentElement;
						// node carries over from one child element to the next, so state_id must
						// come before successors and predecessors within a state element.
						// Otherwise edges attach to the previous state, or fail on null for the
						// first one.
						foreach (var x_child_node in xroot.ChildNodes)
						{
							foreach (XmlNode x_child_node_item in ((XmlNode)x_child_node).ChildNodes)
							{
								if (x_child_node_item.Name == STATE_ID_TAG)
								{

									// The first attribute of state_id, whatever its name, is taken
									// as the hex id.
									String stateId = x_child_node_item.Attributes[0].Value;
									node = (MenuStateNode)GetMenuState(Convert.ToInt32(stateId, 16));
									if (node == null)
									{
										node = new MenuStateNode(Convert.ToInt32(stateId, 16));
										AddMenuState(node);
									}
								}
								else if (x_child_node_item.Name == STATE_SUCCESSORS_TAG)
								{
									var count_node = x_child_node_item.ChildNodes;
									foreach (var item in count_node)
									{
										var count_node_item = (XmlNode)item;
										if (count_node_item.Name == STATE_SUCCESSORS_COUNT_TAG)
										{
											String count_str = count_node_item.Attributes[0].Value;
											// GetSuccessors scans the whole successors element,
											// and it runs once for each suc_count child found.
											GetSuccessors(x_child_node_item, node, int.Parse(count_str));
										}
									}

								}
								else if (x_child_node_item.Name == STATE_PREDECESSOR_TAG)
								{
									var count_node = x_child_node_item.ChildNodes;
									foreach (var item in count_node)
									{
										var count_node_item = (XmlNode)item;
										if (count_node_item.Name == STATE_PREDECESSOR_COUNT_TAG)
										{
											String count_str = count_node_item.Attributes[0].Value;
											GetPredecessors(x_child_node_item, node, int.Parse(count_str));
										}
									}

								}

							}
						}
					}
				}
				catch (Exception ex)
				{
				
					ConsoleManager.WriteLine(string.Format("{0}", ex));
				}
				loadSuccess = true;
			}
			return loadSuccess;
		}
		/// <summary>
		/// Each child whose name starts with "pred" and is not pred_count becomes an edge. Its
		/// "name" attribute gives the hex id of the predecessor, which is created if unknown, and
		/// "buttCmd" gives the button command. If either attribute is missing, a
		/// NullReferenceException is thrown.
		/// </summary>
		private void GetPredecessors(XmlNode x_child_node, MenuStateNode node, int count)
		{
			foreach (var successor_node_list in x_child_node.ChildNodes)
			{
				var successor_node_item = (XmlNode)successor_node_list;
				if (successor_node_item.Name != STATE_PREDECESSOR_COUNT_TAG &&
					successor_node_item.Name.StartsWith(STATE_PREDECESSOR_PREFIX_TAG))
				{
					String pred_state_id = successor_node_item.Attributes["name"].Value;
					MenuStateNode pred_node = (MenuStateNode)GetMenuState(Convert.ToInt32(pred_state_id, 16));
					if (pred_node == null)
					{
						pred_node = new MenuStateNode(Convert.ToInt32(pred_state_id, 16));
						AddMenuState(pred_node);

					}
					String buttonCmd = successor_node_item.Attributes["buttCmd"].Value;
					node.AddPredecessor(pred_node, buttonCmd);

				}
			}

		}
		private void GetSuccessors(XmlNode x_child_node, MenuStateNode node, int count)
		{
			foreach (var successor_node_list in x_child_node.ChildNodes)
			{
				var successor_node_item = (XmlNode)successor_node_list;
				// The explicit exclusion is needed because "suc_count" itself starts with the
				// "suc" prefix.
				if (successor_node_item.Name != STATE_SUCCESSORS_COUNT_TAG &&
					successor_node_item.Name.StartsWith(STATE_SUCCESSORS_PREFIX_TAG))
				{
					String successor_state_id = successor_node_item.Attributes["name"].Value;
					MenuStateNode successor_node = (MenuStateNode)GetMenuState(Convert.ToInt32(successor_state_id, 16));
					if (successor_node == null)
					{
						successor_node = new MenuStateNode(Convert.ToInt32(successor_state_id, 16));
						AddMenuState(successor_node);

					}
					String buttonCmd = successor_node_item.Attributes["buttCmd"].Value;
					node.AddSuccessor(successor_node, buttonCmd);

				}
			}

		}

	}
}
