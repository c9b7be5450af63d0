/*
 * A concrete Timer whose every cycle waits a fixed number of real-time seconds, unaffected by
 * Time.timeScale, before the base class fires its completion callback.
 */
using System.Collections;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    public class BasicTimer : Timer
    {
        private float _waitTime;

        public BasicTimer(MonoBehaviour beh, OnTimerCompleteCallback callback, bool isInfitite, float time) : base(beh, callback, isInfitite)
        {
            _waitTime = time;
        }

        protected override IEnumerator TimerBehaviour()
        {
            yield return new WaitForSecondsRealtime(_waitTime);
        }
    }
}
