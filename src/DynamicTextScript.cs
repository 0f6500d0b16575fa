using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Shows a piece of floating text that pops in from five times its size and can remove itself after
/// a delay.
/// </summary>
public class DynamicTextScript : MonoBehaviour
{
    //References
    private Text textCmp;
    private float waitTime;
    public Font font;


    [Header("Config")]
    public int textSize = 72;
    private float inSpeed = 0.25f;

    /// <summary>
    /// The font and size are set on both BGText and its child Text, so the two layers line up.
    /// </summary>
    protected virtual void Awake()
    {
        //Init DOTween
        DOTween.Init();

        //Get references
        transform.Find("BGText").GetComponent<Text>().fontSize = textSize;
        textCmp = transform.Find("BGText").Find("Text").GetComponent<Text>();
        textCmp.fontSize = textSize;
        transform.Find("BGText").GetComponent<Text>().font = font;
        textCmp.font = font;
    }

    protected virtual void Start()
    {
        
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        
    }

    /// <summary>
    /// Config sets the text and starts the animation. A despawnTime of zero or less keeps the text
    /// on screen.
    /// </summary>
    public virtual void Config(string text, float despawnTime)
    {
        transform.Find("BGText").GetComponent<Text>().text = text;

        //Scale it in
        transform.DOScale(Vector3.one * 5f, 0f);
        waitTime = despawnTime;

        //Despawn after some time
        if (despawnTime > 0) Invoke("DestroyObject", despawnTime);

        Sequence seq = DOTween.Sequence();

        //Fade in
        seq.Insert(0f, GetComponent<CanvasGroup>().DOFade(1, inSpeed));
        // FadeOut runs when the scale-in ends, 0.25 seconds after Config.
        seq.Insert(0f, transform.DOScale(Vector3.one, inSpeed).OnComplete(FadeOut));

        textCmp.text = text;
    }

    private void FadeOut()
    {
        if (waitTime > 0f)
        {
            //Fade out after a beat, only if despawn time is set
            Sequence seq = DOTween.Sequence();
            seq.Append(GetComponent<CanvasGroup>().DOFade(0, 1f));
            // Prepending the interval holds the text for waitTime before the one-second fade.
            seq.PrependInterval(waitTime);
            seq.Play();
        }
    }

    void DestroyObject()
    {
        // The object is destroyed when the fade-out ends: FadeOut starts it inSpeed later and it
        // lasts one second.
        Destroy(gameObject, inSpeed + 1f);
    }

}
