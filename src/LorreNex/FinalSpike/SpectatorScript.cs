using DG.Tweening;
using UnityEngine;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// A spectator that cheers once, with a hop, after the delay it is given.
    /// </summary>
    public class SpectatorScript : MonoBehaviour
    {
        public float hopHeight = 0.5f;

        public void StartCheer(float delay)
        {
            Invoke("Cheer", delay);
        }

        private void Cheer()
        {
            transform.DOLocalMoveY(transform.localPosition.y + hopHeight, 0.2f).SetLoops(2, LoopType.Yoyo);
        }
    }
}
