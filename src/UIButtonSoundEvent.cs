using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Plays UI sound effects through AudioManager for pointer and navigation events on this element:
/// hover and select play CursorMove, press and submit play CharaSelect, and cancel plays Cancel.
/// </summary>
public class UIButtonSoundEvent : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnPointerEnter(PointerEventData ped)
    {
        AudioManager.instance.PlaySFX("CursorMove");
    }

    public void OnPointerDown(PointerEventData ped)
    {
        AudioManager.instance.PlaySFX("CharaSelect");
    }

    public void OnSelect(BaseEventData bed)
    {
        AudioManager.instance.PlaySFX("CursorMove");
    }

    /// <summary>
    /// The empty body makes leaving the selection silent.
    /// </summary>
    public void OnDeselect(BaseEventData bed)
    {
    }

    public void OnSubmit(BaseEventData bed)
    {
        AudioManager.instance.PlaySFX("CharaSelect");
    }

    public void OnCancel(BaseEventData bed)
    {
        AudioManager.instance.PlaySFX("Cancel");
    }
}
