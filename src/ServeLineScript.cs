/*
 * Shows or hides a serve line's text box with a quarter-second fade. Awake sets id to 0 when the
 * object's name contains "P1", otherwise to 1, and caches the arrow and its text box.
 */
using DG.Tweening;
using UnityEngine;

public class ServeLineScript : MonoBehaviour{
    public int ID { get => id;}

    private int id;
    private SpriteRenderer arrowSpriteRen;
    private GameObject textBox;
    
    private void Awake() {
        DG.Tweening.DOTween.Init();
        arrowSpriteRen = transform.Find("Arrow").GetComponent<SpriteRenderer>();
        textBox = arrowSpriteRen.transform.Find("Canvas").GetComponentInChildren<CanvasGroup>().gameObject;
        
        if(name.Contains("P1"))
            id = 0;
        else
            id = 1;
    }

    public void Activate() {
        textBox.GetComponent<CanvasGroup>().DOFade(1, .25f);
    }

    public void Deactivate() {
        textBox.GetComponent<CanvasGroup>().DOFade(0, .25f);
    }
}
