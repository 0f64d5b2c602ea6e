/*
 * IUpdatable is a contract with one parameterless Update method, invoked by whoever drives the
 * implementer.
 */
namespace NodeCanvas.Framework
{

    public interface IUpdatable {
        void Update();
    }
}
