/*
 * At startup, builds twenty cell records labelled "Cell 0" through "Cell 19" and passes the list
 * to the assigned scroll view, which sets its data count and refreshes.
 */
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example01Scene : MonoBehaviour
    {
        [SerializeField]
        Example01ScrollView scrollView;

        void Start()
        {
            // Create data
            var messages = Enumerable.Range(0, 20)
                .Select(i => new Example01CellDto { Message = $"Cell {i}" })
                .ToList()
            ;

            scrollView.UpdateData(messages);
        }
    }
}
