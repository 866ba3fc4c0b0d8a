// Stand-in for the Live2D SDK, made for this project: only what the project's scripts call.
//
// A motion is read from Live2D's .mtn text:
//   $fps=30                 frames a second (other $ lines are skipped)
//   PARAM_NAME=v0,v1,...    the parameter's value in each frame
// Empty lines and lines starting with '#' are comments.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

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
            StreamReader reader = new StreamReader(new MemoryStream(buf));
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line[0] == '#' || eq < 0) continue;

                string name = line.Substring(0, eq).Trim();
                string text = line.Substring(eq + 1).Trim();
                if (name == "$fps")
                {
                    motion.fps = float.Parse(text, CultureInfo.InvariantCulture);
                }
                else if (name[0] != '$')
                {
                    string[] parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    float[] frames = new float[parts.Length];
                    for (int i = 0; i < parts.Length; i++)
                        frames[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
                    motion.values[name] = frames;
                    if (frames.Length > motion.frameCount) motion.frameCount = frames.Length;
                }
            }
            return motion;
        }

        // No fades: a frame sets its values as they are.
        public void setFadeIn(int msec)
        {
        }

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
