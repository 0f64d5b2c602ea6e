/*
 * IGraphAssignable holds a settable nested Graph and returns an array of Graph instances.
 */
namespace NodeCanvas.Framework
{

    public interface IGraphAssignable {
        Graph nestedGraph {get;set;}
        Graph[] GetInstances();
    }
}
