/*
 * An xNode graph asset, creatable from the asset menu, that adds one serialized comment field.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares
{
    [CreateAssetMenu(fileName = "NewActionGraph", menuName = "Artemis/ActionGraph")]
    public class ActionGraph : NodeGraph
    {
        [SerializeField] private DataComment comment = new DataComment();
    }
}
