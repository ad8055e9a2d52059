/*
 * Measures real time and frame count since construction or the last Restart. Log and LogX print
 * the elapsed time, and LogX also prints the frame count; both tag the message with the current
 * frame number and then restart the measurement.
 */
using UnityEngine;

namespace GalsaNia.BW.Game.Unity
{
    public class TimeLog
    {
        float _time;
        int _frame;

        public TimeLog()
        {
            this._time = Time.realtimeSinceStartup;
            this._frame = Time.frameCount;
        }

        public void Restart()
        {
            _time = Time.realtimeSinceStartup;
            _frame = Time.frameCount;
        }

        public float DeltaTime
        {
            get { return Time.realtimeSinceStartup - _time; }
        }

        public int DeltaFrames
        {
            get { return Time.frameCount - _frame; }
        }

        public void Log(string msg)
        {

            // Elapsed seconds are printed as milliseconds with two decimals, so 0.0123 s shows as
            // 12.30ms. Restarting afterwards makes each log measure only the span since the
            // previous one.
            Debug.Log("[" + Time.frameCount + "] " +msg + " took " + (DeltaTime * 1000).ToString("0.00") + "ms");

            Restart();
        }

        public void LogX(string msg)
        {

            Debug.Log("[" + Time.frameCount + "] " + msg + " took " + (DeltaTime * 1000).ToString("0.00") + "ms and "+DeltaFrames+" frames.");

            Restart();
        }
    }
}
