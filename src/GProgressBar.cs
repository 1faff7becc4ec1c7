using UnityEngine;

public class GProgressBar : MonoBehaviour {
	public EasyMotion2D.SpriteAnimation progressBarAnimation;
	
	public float Progress
	{
		set
		{
			// The value is inverted for the frame: Progress 1 plays "full", Progress 0 plays "empty",
			// and 0.25 sets the frame at 0.75.
			value = 1.0f - Mathf.Clamp01(value);
			
			if (value == 0f) progressBarAnimation.Play("full");
			else if (value == 1f) progressBarAnimation.Play("empty");
			else
			{
				if (!progressBarAnimation.IsPlaying("progress"))
				{
					// Pausing the clip lets normalizedTime choose the frame.
					progressBarAnimation.Play("progress");
					progressBarAnimation.Pause("progress");
				}
				
				progressBarAnimation["progress"].normalizedTime = value;
			}
		}
	}
	
	void Awake()
	{
		progressBarAnimation = GetComponent<EasyMotion2D.SpriteAnimation>();
	}
	void Start()
	{
		ResetToStart();
	}
	
	public void ResetToStart()
	{
		progressBarAnimation.Stop();
		Progress = 1f;
		progressBarAnimation.smoothAnimation = false;
	}
}
