// Stand-in for the Live2D SDK, made for this project: only what the project's scripts call.
//
// A model keeps its parameters and draws nothing. The .moc file is not Live2D's binary format
// here but our own placeholder text, one entry a line:
//   NAME=value        a parameter and its starting value
//   $canvas=<width>   the canvas width that getCanvasWidth() returns
// Empty lines and lines starting with '#' are skipped.

using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace live2d
{
    public class Live2DModelUnity
    {
        private Dictionary<string, float> _params = new Dictionary<string, float>();
        private float _canvasWidth;

        public static Live2DModelUnity loadModel(byte[] buf)
        {
            Live2DModelUnity model = new Live2DModelUnity();
            foreach (KeyValuePair<string, string> entry in Entries.Read(buf))
            {
                float value = float.Parse(entry.Value, CultureInfo.InvariantCulture);
                if (entry.Key == "$canvas") model._canvasWidth = value;
                else model._params[entry.Key] = value;
            }
            return model;
        }

        // Textures and the matrix only matter for drawing, which does nothing.
        public void setTexture(int no, Texture2D texture)
        {
        }

        public float getCanvasWidth()
        {
            return _canvasWidth;
        }

        public void setParamFloat(string paramId, float value)
        {
            _params[paramId] = value;
        }

        // An unknown parameter is 0.
        public float getParamFloat(string paramId)
        {
            float value;
            _params.TryGetValue(paramId, out value);
            return value;
        }

        public void setMatrix(Matrix4x4 matrix)
        {
        }

        // The SDK computes the mesh from the parameters here; nothing to compute in the stand-in.
        public void update()
        {
        }

        // Drawing does nothing.
        public void draw()
        {
        }

        /// <summary>
        /// Only the parameters are cleared here; the SDK's releaseModel frees the model's
        /// resources.
        /// </summary>
        public void releaseModel()
        {
            _params.Clear();
        }
    }
}
