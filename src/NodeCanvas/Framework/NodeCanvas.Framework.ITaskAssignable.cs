/*
 * ITaskAssignable is implemented by anything that holds one settable Task reference.
 */
namespace NodeCanvas.Framework
{

    public interface ITaskAssignable {
        Task task {get;set;}
    }
}
