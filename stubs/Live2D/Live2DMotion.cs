// Stand-in for the Live2D SDK, made for this project: only what the project's scripts call.
//
// A motion is read from Live2D's .mtn text:
//   $fps=30                 frames a second (other $ lines are skipped)
//   PARAM_NAME=v0,v1,...    the parameter's value in each frame
// Empty lines and lines starting with '#' are comments.

using System;
using System.Collections.Generic;
using System.Globalization;

namespace live2d
{
    public class Live2DMotion
    {
        internal Dictionary<string, float[]> values = new Dictionary<string, float[]>();
        internal int frameCount;
        internal float fps = 30f;

        public static Live2DMotion loadMotion(byte[] buf)
        {
            Live2DMotion motion = new Live2DMotion();
            foreach (KeyValuePair<string, string> entry in Entries.Read(buf))
            {
                if (entry.Key == "$fps")
                {
                    motion.fps = float.Parse(entry.Value, CultureInfo.InvariantCulture);
                }
                else if (entry.Key[0] != '$')
                {
                    string[] parts = entry.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    float[] frames = new float[parts.Length];
                    for (int i = 0; i < parts.Length; i++)
                        frames[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
                    motion.values[entry.Key] = frames;
                    if (frames.Length > motion.frameCount) motion.frameCount = frames.Length;
                }
            }
            return motion;
        }

        // No fades: a frame sets its values as they are.
        public void setFadeIn(int msec)
        {
        }

        /// <summary>
        /// Ignored; in the SDK this sets how many milliseconds the motion fades out over.
        /// </summary>
        public void setFadeOut(int msec)
        {
        }

        public void setFPS(float fps)
        {
            this.fps = fps;
        }

        // Sets the parameters to their values in the frame (a shorter parameter keeps its last value).
        internal void apply(Live2DModelUnity model, int frame)
        {
            foreach (KeyValuePair<string, float[]> param in values)
            {
                if (param.Value.Length == 0) continue;
                int i = frame < param.Value.Length ? frame : param.Value.Length - 1;
                model.setParamFloat(param.Key, param.Value[i]);
            }
        }
    }
}
