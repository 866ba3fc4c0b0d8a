using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Управление скроллом
/// </summary>
public class ScrollSlider : MonoBehaviour
{
    public Slider slider;
    public ScrollRect scrollRect;
    /// <summary>
    /// Перевод скролла в слайдер
    /// </summary>
    public void ChangeScrollPos()
    {
        slider.value = scrollRect.verticalNormalizedPosition;
    }
    /// <summary>
    /// Перевод слайдера в скролл
    /// </summary>
    public void ChangeSliderPos()
    {
        scrollRect.verticalNormalizedPosition = slider.value;
    }
}
