/*
 * InputGroupFilter pairs a title string with a list of InputFilter entries.
 */
using System.Collections.Generic;
namespace UnityEngine.Recorder
{
    public struct InputGroupFilter
    {
        public string title;
        public List<InputFilter> typesFilter;
    }
}
