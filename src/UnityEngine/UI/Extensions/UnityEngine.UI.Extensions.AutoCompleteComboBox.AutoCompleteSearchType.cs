namespace UnityEngine.UI.Extensions
{
    /// Search Type - Determines the different kind of sorts etc.
    public enum AutoCompleteSearchType
    {
        /// Case sensitive sort with fast array indexing and no culture taken into consideration.
        ArraySort,

        /// Mixed capitals sort with the use of Linq and utilising Culture taken into consideration.
        Linq
    }
}
