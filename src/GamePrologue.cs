/*
 * Plays the prologue as captioned slides, advanced with a Next button and ending in the tutorial
 * level. Each press starts a 2.5 s fade of m_blackfade to black (m_fadetype 0). At full black,
 * Update swaps the slide and caption for the new m_step and fades back out (m_fadetype 1). Step 7
 * saves the prologue as seen and loads the game scene.
 */
using UnityEngine;



//프롤로그
public class GamePrologue : GameBasic {

	public UISprite[] m_sprite;
	public UILabel m_text;
	public UISprite m_blackfade;
	public UISprite m_blackscreen;
	
	public AudioSource m_bgm;
	public AudioClip[] m_snd;
	public Camera[] m_cameras;

	[SerializeField] GameObject			m_btnNext;

	const float m_maxblack_time = 2.5f;
	int m_step;
	int m_fadetype;
	float m_timer_black;
	bool m_isNext;
	
	void OnApplicationFocus( bool focus ) {
	}

	void Awake()
	{
		define.Instance.read_information();		
		define.Instance.read_option();
		
		define.Instance.AddClickEventListener(m_btnNext, onClickNext);
	}
	
	//초기화
	void Start()
	{
		if(!define._appstarted) {
			define.Instance.initialize();
		}

		define.Instance.PlayBGM(m_bgm);
		m_blackfade.alpha = 0;
		m_blackfade.gameObject.SetActive(true);
		
		m_text.text = define.Instance.get_string(0);
		
		define.Instance.SubmitScreenRatio(m_cameras);
	}
	
	//갱신을 행한다.
	void Update()
	{
		UIEventListener.UpdateClickEnabledTime();
		
		if(m_step >= 7) {
			return;
		}
		
		// Button visibility follows the overlay: hidden during any fade, shown again when alpha is
		// exactly 0.
		if(m_btnNext.activeSelf)
		{
			if(m_blackfade.alpha > 0)
			{
				m_btnNext.SetActive(false);
			}
		}
		else
		{
			if(m_blackfade.alpha == 0)
			{
				m_btnNext.SetActive(true);
			}
		}
		
		if(m_timer_black > 0 ) {
			
			m_timer_black -= Time.smoothDeltaTime;
			if(m_timer_black <= 0 ) {
				m_timer_black = 0;
				
				//서서히
				if(m_fadetype == 0) {
					// Black is fully opaque here, so switch to fading out and change the content
					// behind it before the next frame.
					m_timer_black = m_maxblack_time;
					m_fadetype = 1;
					
					m_step++;
					if(m_step==1) {
						m_sprite[0].gameObject.SetActive(false);
						m_sprite[1].gameObject.SetActive(true);
						m_text.text = define.Instance.get_string(1);
						
					} else if(m_step==2) {
						m_blackscreen.gameObject.SetActive(true);
						m_sprite[1].gameObject.SetActive(false);
						
						m_text.text = define.Instance.get_string(2);
						
					} else if(m_step==3) {
						m_blackscreen.gameObject.SetActive(false);
						m_sprite[2].gameObject.SetActive(true);

						m_text.text = define.Instance.get_string(3);						
						
					} else if(m_step==5) {
						// Step 4 never arrives here because it is entered without a fade, so the
						// image changes from step 3's slide only at step 5.
						m_sprite[3].gameObject.SetActive(true);
						m_sprite[2].gameObject.SetActive(false);						

						m_text.text = define.Instance.get_string(5);							
					} else if(m_step==6) {
						m_blackscreen.gameObject.SetActive(true);
						m_sprite[3].gameObject.SetActive(false);

						m_text.text = define.Instance.get_string(6);		

					} else if(m_step==7) {
						
						// Last step: flag the tutorial, record the prologue as seen, save, and
						// load the main game scene.
						GameRuns._isTutorial = true;
						
						define._prologue = 1;
						define.Instance.save_information();
						
						AutoFade.Instance.start_loading();
						AutoFade.LoadLevel ("GameRuns", 1.5f, 1.5f, Color.black);
					}
					
					return;
				}
			}

			//서서히
			if(m_fadetype == 0) {
				// Example: with 1.25 s left, t is 0.5 and alpha is 0.5; alpha rises to 1 as the
				// timer reaches 0.
				m_blackfade.alpha = Mathf.Lerp(1, 0, m_timer_black/m_maxblack_time);
			
			} else {
				m_blackfade.alpha = Mathf.Lerp(0, 1, m_timer_black/m_maxblack_time);
			}
			
		} else {
			if(m_step < 7 && m_isNext) {
				m_isNext = false;
				
				//다음으로
				m_timer_black = m_maxblack_time;
				m_fadetype = 0;
				
				//이전이라면 넘어간다
				if(m_step==3) {
					m_step = 4;
					m_timer_black = 0.0f;
					
					m_text.text = define.Instance.get_string(4);

				}
			}
		}
	}
	
	void onClickNext(GameObject go)
	{
		// Presses are ignored once the prologue is recorded as seen, or while a fade is running.
		if(define._prologue > 0 || m_blackfade.alpha > 0) {
			return;
		}
		
		define.Instance.PlayWave( GetComponent<AudioSource>(), m_snd[0]);
		
		m_isNext = true;
	}
	
	//파괴한다.
	public override void GUIGameEndMode_Destory()
	{
	}

	//끝난다.
	public override void did_fade_end()
	{
	}
	
	//버튼 이벤트 처리
	void OnClickButtonUp( string type ) {
	}
	void OnClickButtonDown( string type ) {
	}
}
