namespace ActionAI.Sensors {
    using ActionAI.NCExtended;
    using UnityEngine;

    /// <summary>
    /// Mirrors this actor's health into a property and a blackboard float each time the health
    /// system raises its change event. It does no polling.
    /// </summary>
    public class HealthSensor : AISensor {
        [SerializeField] [NCVariable(typeof(float))] private string _memoryHealth;
        public float Health {
            get;
            private set;
        }

        /// <summary>
        /// Health stays 0 until the first change event arrives after this subscription.
        /// </summary>
        public override void Init() {
            Actor.Model.healthSystem.OnHealthChangedNormalized += HealthChanged;
        }

        private void HealthChanged(object sender, EventArgs<float> health) {
            Health = health.Value;
            // The variable is looked up by name on every change rather than cached.
            Memory.GetVariable<float>(_memoryHealth).value = health.Value;
        }

        public override bool Updateable => false;
    }
}
