/*
 * A condition whose check always returns false, so a true result comes only from inverting it.
 */
using UnityEngine;
using NodeCanvas.Framework;

namespace NodeCanvas.Tasks.Conditions{

	[ParadoxNotion.Design.Category("✫ Utility")]
	[ParadoxNotion.Design.Description("Simply use to debug return true or false by inverting the condition if needed")]
	public class DebugCondition : ConditionTask{

		protected override bool OnCheck(){
            return false;
		}
	}
}
