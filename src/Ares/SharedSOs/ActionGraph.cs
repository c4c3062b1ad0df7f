/*
 * Defines ActionGraph as a NodeGraph asset, creatable from the editor's asset menu, that adds only
 * a DataComment field.
 */
namespace LansaLix.Ares.SharedSOs
{
	using LansaLix.SharedDataLoader.XNode;
	using LansaLix.SharedDataLoader.UnityEngine;

	[CreateAssetMenu(fileName = "NewActionGraph", menuName = "Artemis/ActionGraph")]
	public class ActionGraph : NodeGraph
	{
		[SerializeField]
		private DataComment comment = new DataComment();
	}
}
