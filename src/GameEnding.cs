/*
 * Plays the ending slideshow and then returns to the title. Start turns a normal-mode clear into
 * hard mode from stage 0, sets a hard-mode clear to stage index 49, and saves. Update alternates
 * four-second holds with fades driven by m_alpha_timer and advances m_step once per hold until
 * step 7 loads the title scene.
 */
using UnityEngine;


public class GameEnding : GameBasic {

	public UISprite[] m_ending;
	public UISprite m_endtext;
	public UILabel m_txtHardmode;
	public UIPanel m_panel;
	
	public AudioSource m_bgm;
	public Camera[] m_cameras;


	//상태
	int m_step;
	//시간
	float m_timer;
	
	float m_alpha_timer;
	float m_maxalpha_time;
	
	int m_prevHardmode;		//첨 노말모드로 불렸는지 판단

	void OnApplicationFocus( bool focus ) {
		if(focus) {
			}
	}

	void Awake()
	{
		define.Instance.read_option();
	}
	
	//초기화
	void Start()
	{
		define.Instance.SubmitScreenRatio(m_cameras);
		define.Instance.PlayBGM(m_bgm);
		
		m_ending[1].alpha = 0;
		m_ending[2].alpha = 0;
		m_ending[3].alpha = 0;
		m_ending[4].alpha = 0;
		
		m_endtext.alpha	= 0;
		
		//원래 노말모드였는지 체크
		m_prevHardmode = define._hard;
		
		
		// First clear in normal mode: unlock hard mode, restart from the first stage and drop
		// stored regen data.
		if( define._hard == 0 ) {
			define._hard		= 1;
			define._stageno		= 0;
			GameRuns.m_regens.Clear();

		} else {
			define._stageno = 49;
		}
		
		//기록을 행한다
		define.Instance.save_information();
	}
	
	//갱신을 행한다.
	void Update()
	{
		UIEventListener.UpdateClickEnabledTime();
		
		if(m_step > 6) {
			return;
		}
		
		if(m_alpha_timer > 0 ) {
			
			m_alpha_timer -= Time.smoothDeltaTime;
			
			if(m_alpha_timer <= 0 ) {
				m_alpha_timer = 0;
				// Resetting m_timer starts the next four-second hold.
				m_timer = 0;
			}

			if(m_step < 5) {
				// t runs from 1 to 0, so the previous image fades out while the current one fades
				// in; at step 1 that is m_ending[0] to m_ending[1].
				m_ending[m_step-1].alpha = Mathf.Lerp(0,1, m_alpha_timer/m_maxalpha_time);
				m_ending[m_step].alpha = Mathf.Lerp(1,0, m_alpha_timer/m_maxalpha_time);
				
			} else if(m_step == 5) {
				m_endtext.alpha = Mathf.Lerp(1,0, m_alpha_timer/m_maxalpha_time); 
				
			}
			
		} else {
			m_timer += Time.smoothDeltaTime;
			
			//정각
			if(m_timer > 4f) {
				
				if(++m_step > 6)
				{
					// m_step is now 7, so the early return above keeps this from firing again.
					AutoFade.LoadLevel ("GameTitle", 0.7f, 0.7f, Color.black);
				}
				else
				{
					if(m_step == 5) {		//엔딩 마지막일때
						m_alpha_timer = m_maxalpha_time = 2f;
						m_endtext.gameObject.SetActive(true);
					}
					else if(m_step == 6) {	//하드모드 출력
						// The hard-mode notice appears only after a normal-mode clear; its
						// two-second timer just delays the next hold, since no alpha is driven at
						// step 6.
						if( m_prevHardmode == 0 ) {
							NGUITools.SetActive(m_ending[5].gameObject, true);
							NGUITools.SetActive(m_txtHardmode.gameObject, true);
							m_alpha_timer = m_maxalpha_time = 2f;
						}
					}
					else {					//바인딩
						m_alpha_timer = m_maxalpha_time = 4f;
						m_ending[m_step].gameObject.SetActive(true);
					}
				}
			}
		}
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
