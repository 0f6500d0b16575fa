using DG.Tweening;
using UnityEngine;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// The referee: after a point its hand turns toward the side of the team that scored.
    /// </summary>
    public class RefScript : MonoBehaviour
    {
        private static RefScript instance;
        public Transform hand;
        public float pointAngle = 60f;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Team 0 plays on the left, so its side is a turn to the left (positive z); team 1 to the
        /// right.
        /// </summary>
        public static void StartRotHand(int team)
        {
            if (instance == null)
                return;
            float angle = team == 0 ? instance.pointAngle : team == 1 ? -instance.pointAngle : 0f;
            instance.hand.DOLocalRotate(new Vector3(0, 0, angle), 0.25f);
        }
    }
}
