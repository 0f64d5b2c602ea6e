using UnityEngine;

namespace Actors.AI
{
    /// <summary>
    /// Referenzen auf alle Assets für die Generation von Ace-Decor-Bots.
    /// </summary>
    public class AceReferences : MonoBehaviour
    {
        /// <summary>
        /// Prefabs are assigned in the inspector. The properties return these references as stored.
        /// </summary>
        [SerializeField]
        private GameObject _blackAce;
        [SerializeField]
        private GameObject _redAce;

        /// <summary>
        /// Ace-Card-Anzug: Klassisch schwarz
        /// </summary>
        public GameObject BlackAce => _blackAce;

        /// <summary>
        /// Ace-Card-Farbe: Rot
        /// </summary>
        public GameObject RedAce => _redAce;

    }
}
