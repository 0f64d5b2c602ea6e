/*
 * Draws a random outcome on every check, using probability out of maxValue.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

namespace NodeCanvas.Tasks.Conditions{

	[Category("✫ Utility")]
	[Description("Return true or false based on the probability settings. Outcome is calculated EACH time this is checked")]
	public class Probability : ConditionTask{

        public BBParameter<float> probability = 0.5f;
        public BBParameter<float> maxValue = 1.0f;

		protected override string info{
			// Shows the chance as a percentage, so 0.5 out of 1.0 displays as 50%.
			get {return ((probability.value/maxValue.value)*100f) + "%"; }
		}

		protected override bool OnCheck(){
			// Random.Range on floats can return both ends. With 0.5 and 1.0, about half the draws
			// land at or below 0.5 and return true.
			return (UnityEngine.Random.Range(0f,maxValue.value) <= probability.value);
		}
	}
}
