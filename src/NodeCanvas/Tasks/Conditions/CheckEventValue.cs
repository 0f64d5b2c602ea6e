/*
 * A condition set up with an event name and a comparison value of type T. Its per-frame check
 * returns false.
 */
using UnityEngine;
using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

namespace NodeCanvas.Tasks.Conditions{

	[Category("✫ Utility")]
	[Description("Check if an event is received and it's value is equal to specified value, then return true for one frame")]
	[EventReceiver("OnCustomEvent")]
	public class CheckEventValue <T> : ConditionTask<GraphOwner>
    {   
        [RequiredField]
        public BBParameter<string> eventName;
        [Name("Compare Value To")]
        public BBParameter<T> value;

        protected override string info
		{
			// Builds the label from the ToString forms of both parameters.
			get { return string.Format("Event [{0}].value == {1}", eventName, value); }
		}

		//Called once per frame while the condition is active.
		protected override bool OnCheck(){
            return false;
		}

	}
}
