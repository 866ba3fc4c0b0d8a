/*
 * Loads a Live2D model with its textures and motions on Start and updates and draws it every
 * frame, in edit mode as well. StartAnim plays one of the loaded motions.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleModel : MonoBehaviour
{
    public TextAsset mocFile;
    public Texture2D[] textureFiles;
    public TextAsset[] motionFiles;

    private live2d.Live2DModelUnity live2DModel;

    private live2d.Live2DMotion[] motions;
    private live2d.MotionQueueManager motionBody;

    private Matrix4x4 live2DCanvasPos;

    // Use this for initialization
    void Start()
    {
        live2d.Live2D.init();

        live2DModel = live2d.Live2DModelUnity.loadModel(mocFile.bytes);
        motions = new live2d.Live2DMotion[motionFiles.Length];

        for (int i = 0; i < textureFiles.Length; ++i)
        {
            live2DModel.setTexture(i, textureFiles[i]);
        }

        float modelWidth = live2DModel.getCanvasWidth();
        // Orthographic projection over a square the size of the model's canvas width, with top and
        // bottom swapped so that model y grows downward. Update combines it with the object's
        // transform.
        live2DCanvasPos = Matrix4x4.Ortho(0, modelWidth, modelWidth, 0, -50.0f, 50.0f);

        motionBody = new live2d.MotionQueueManager();

        for (int i = 0; i < motionFiles.Length; ++i)
        {
            motions[i] = live2d.Live2DMotion.loadMotion(motionFiles[i].bytes);
            motions[i].setFadeIn(0);
            motions[i].setFadeOut(0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (live2DModel == null) return;
        live2DModel.setMatrix(transform.localToWorldMatrix * live2DCanvasPos);
        // Outside play mode the motion queue is not applied, so the model is only updated in its
        // current pose.
        if (!Application.isPlaying)
        {
            live2DModel.update();
            return;
        }
        motionBody.updateParam(live2DModel);
        live2DModel.update();
    }

    void OnRenderObject()
    {
        if (live2DModel == null) return;
        live2DModel.draw();
    }

    public void StartAnim(int num)
    {
        // num must be a valid index into motionFiles, because motions has the same length.
        motionBody.startMotion(motions[num], false);
    }
}
