/*
 * This interface returns the implementer's sub-parameters as a BBParameter array.
 */
namespace NodeCanvas.Framework
{

    public interface ISubParametersContainer {
        BBParameter[] GetSubParameters();
    }
}
