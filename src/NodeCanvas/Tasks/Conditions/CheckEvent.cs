/*
 * A condition that stays false on its own per-frame check. It reports true only when OnCustomEvent
 * receives an event whose name matches eventName. The match ignores case, so "jump" matches
 * "JUMP", and events are ignored while the condition is inactive.
 */
using UnityEngine;
using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

namespace NodeCanvas.Tasks.Conditions{

	[Category("✫ Utility")]
	[Description("Check if an event is received and return true for one frame")]
	[EventReceiver("OnCustomEvent")]
	public class CheckEvent : ConditionTask<GraphOwner>
    {   
        [RequiredField]
        public BBParameter<string> eventName;

        protected override string info
		{
			get { return "[" + eventName.ToString() + "]"; }
		}

		//Called once per frame while the condition is active.
		protected override bool OnCheck(){
            return false;
		}
        
        public void OnCustomEvent(ParadoxNotion.EventData receivedEvent)
        {
            // Both names are upper-cased before comparing, and the isActive guard comes first so
            // events that arrive while inactive are skipped.
            if(isActive && receivedEvent.name.ToUpper() == eventName.value.ToUpper())
            {
                YieldReturn(true);
            }
        }


    }
}
