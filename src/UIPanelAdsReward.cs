/*
 * Shows the coin reward for a watched video. initialize adds the stage's video reward to the coin
 * total, saves, and writes "+ amount" to both labels. The exit button closes the panel only once
 * at least two seconds of Update time have accumulated since Awake.
 */
using UnityEngine;

public class UIPanelAdsReward : UIPanelBasic
{
	public UILabel[] m_strRewardNum;
	public GameObject m_BtnExit;
	private float m_timer_hide;
	
	void Awake()
	{
		m_timer_hide = 0;
		define.Instance.AddClickEventListener( m_BtnExit, onClickExit );
	}
	
	void Start()
	{
		GameRoom.GetRoom().playSound( 3 );
	}
	
	void Update()
	{
		m_timer_hide += Time.deltaTime;
	}

	public void initialize()
	{
		int addcoin = CommonDefine.GetVideoRewardCoin( define._stageno );
		define._coin += addcoin;
		define.Instance.save_information();

		string rewardtext = "+ " + addcoin;
		m_strRewardNum[1].text = rewardtext;
		m_strRewardNum[0].text = rewardtext;
	}

    void onClickExit( GameObject go )
    {
		if( m_timer_hide >= 2.0f )
		{
	        gameObject.SetActive( false );
		}
    }
}
