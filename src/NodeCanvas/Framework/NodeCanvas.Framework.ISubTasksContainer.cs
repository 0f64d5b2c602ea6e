/*
 * This interface returns the implementer's sub-tasks as a Task array.
 */
namespace NodeCanvas.Framework
{

    public interface ISubTasksContainer {
        Task[] GetSubTasks();
    }
}
