/*
 * Builds the Live2D model scene on a menu canvas. A SimpleModel is loaded from the mi_stand
 * folder: the moc file, one texture from the 2048 folder, and every TextAsset under anim as
 * motions. The Play button starts motion 0 of that loaded list.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // Сцена 7: модель Live2D mi_stand с текстурой и движениями, кнопка запускает первое движение
    static void Model()
    {
        Transform canvas = MenuScene().transform;

        const string path = "images/live2d/mi/mi_stand/";
        SimpleModel model = Obj("Model").AddComponent<SimpleModel>();
        model.mocFile = (TextAsset)Resources.Load(path + "MOC/forma/model.moc", typeof(TextAsset));
        model.textureFiles = new[] { (Texture2D)Resources.Load(path + "MOC/forma/model.2048/texture_00", typeof(Texture2D)) };
        model.motionFiles = Resources.LoadAll<TextAsset>(path + "anim");
        Btn("Play", canvas, "Play", () => model.StartAnim(0));
    }
}
