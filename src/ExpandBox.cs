using UnityEngine;

/// an utility class used to create backgrounds
public class ExpandBox : MonoBehaviour {
	/// the max scale of the box
	private float maxScale =  8f;
	/// the start color
	private Color startColor;
	/// the start scale
	private Vector3 startScale;
	/// the scale rate(more a left over rather than a needed variable)
	private float speedScale = 1;
	
	/// the alpha value to start with
	private float startAlpha = 0.1f;
	
	/// a curve managing the expansion rate
	public AnimationCurve expandCurve;
	/// used to disable all scaling
	public bool disableScale;
	/// used to disable x scaling
	public bool dontScaleX;
	/// used to disable y scaling
	public bool dontScaleY;
	
	/// how long has it been since expansion has started
	private float timer = 10;
	
	// Use this for initialization
	void Start () {
		// Starts fully transparent; startColor is never assigned, so this is the default color
		// with alpha zero.
		Color temp = startColor;
		temp.a = 0;
		this.renderer.material.color = temp;
		this.startScale = this.transform.localScale;
	}
	
	/// starts the expansion
	public void StartExpand()
	{
		if (this.GetComponent<ColorSystemBlock>())
			this.GetComponent<ColorSystemBlock>().alpha = startAlpha;
		
		// Resets scale at once so a retrigger restarts from the small box instead of the current
		// size.
		this.transform.localScale = startScale;
		
		timer = 0;
	}
	
	/// stop expanding
	public void Stop()
	{
	}
	
	// Update is called once per frame
	void Update () {
		
		// Timer starts at 10 so before StartExpand the curve is evaluated far past its end.
		timer += Time.deltaTime * this.speedScale;
		
		// Alpha drives both scale and fade: at 0 the box is at start scale and startAlpha, at 1 at
		// maxScale and fully faded.
		float alpha = expandCurve.Evaluate(timer);
			
		float x = maxScale;
			
		if (dontScaleX)
			x = startScale.x;
		
		float y = maxScale;
		
		if (dontScaleY)
			y = startScale.y;
		
		if (!disableScale)
			this.transform.localScale =  Vector3.Lerp(startScale, new Vector3(x,y,startScale.z), alpha);
		
		if (this.GetComponent<ColorSystemBlock>())
			this.GetComponent<ColorSystemBlock>().alpha = Mathf.Lerp(this.startAlpha,0, alpha);
	}
}
