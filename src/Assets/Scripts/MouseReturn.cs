using UnityEngine;
/// <summary>
/// Возвращение в предыдущую сцену
/// </summary>
public class MouseReturn : MonoBehaviour
{
   /// <summary>
   /// Возвращение по кнопке
   /// </summary>
    void Update()
    {
       if(Input.GetMouseButtonDown(1))
        {
            FindObjectOfType<SceneManager>().LoadPrevious();
        }
    }
}
