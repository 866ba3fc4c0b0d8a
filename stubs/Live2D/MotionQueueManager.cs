// Stand-in for the Live2D SDK, made for this project: only what the project's scripts call.
//
// Plays one motion at a time: updateParam adds Time.deltaTime to the time since startMotion and
// applies the frame elapsed * fps to the model; once the last frame has passed the motion is finished.

using System.Collections.Generic;
using UnityEngine;

namespace live2d
{
    public class MotionQueueManager
    {
        private Live2DMotion _motion;
        private float _elapsed;
        private int _lastNo;

        // Starts the motion from its first frame in place of the one playing; returns its number.
        public int startMotion(Live2DMotion motion, bool autoDelete)
        {
            _motion = motion;
            _elapsed = 0f;
            return ++_lastNo;
        }

        public void updateParam(Live2DModelUnity model)
        {
            if (_motion == null) return;

            _elapsed += Time.deltaTime;
            int frame = (int)(_elapsed * _motion.fps);
            if (frame >= _motion.frameCount)
            {
                _motion.apply(model, _motion.frameCount - 1);
                _motion = null;
            }
            else
            {
                _motion.apply(model, frame);
            }
        }

        // For the host that prints the screen: the parameters that the playing motion moves.
        public ICollection<string> parameters
        {
            get { return _motion.values.Keys; }
        }

        // True once the last frame has passed, or when nothing was started.
        public bool isFinished()
        {
            return _motion == null || _elapsed * _motion.fps >= _motion.frameCount;
        }
    }
}
