/*
 * Carries the message string for one cell in the example scroll view's data list.
 */
namespace UnityEngine.UI.Extensions.Examples
{
    public class Example01CellDto
    {
        public string Message;
    }
}
