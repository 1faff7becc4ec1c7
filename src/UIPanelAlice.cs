/*
 * Builds the Alice upgrade list. Start uses the scene's template entry as slot 0 and clones it
 * eight times under the same parent, then initializes each entry with its index and wires its
 * click. The grid is told to reposition afterward so the clones, placed at the origin, get laid
 * out. Clicking an entry opens the upgrade panel for it; the coin button opens the cash panel.
 */
using UnityEngine;

public class UIPanelAlice : UIPanelBasic
{
	[SerializeField]
	private GameObject	m_content;
	[SerializeField]
	private UIGrid 		m_grid;
	[SerializeField]
	private GameObject	m_btnExit;
	[SerializeField]
	private GameObject	m_btnBuyCoin;

	/// <summary>
	/// Nine slots match the loop bound in Start. UIPanelAliceContent treats indices 0 to 6 as
	/// skills and 7 and 8 as weapons.
	/// </summary>
	private UIPanelAliceContent[] m_child = new UIPanelAliceContent[9];

	void Awake()
	{
		define.Instance.AddClickEventListener( m_btnExit, onClickExit );
		define.Instance.AddClickEventListener( m_btnBuyCoin, onClickBuyCoin );
	}
	
	void Start()
	{
		for( int i = 0; i < 9; ++i )
		{
			UIPanelAliceContent con = null;
			if( i == 0 )
			{
				con = m_content.GetComponent<UIPanelAliceContent>();
			}
			else
			{
				GameObject go = Object.Instantiate( m_content ) as GameObject;
				go.name = "Contents" + i.ToString("D2");
				go.transform.parent = m_content.transform.parent;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				
				con = go.GetComponent<UIPanelAliceContent>();
			}
			
			if( con != null )
			{
				con.Initialize( i );
				define.Instance.AddClickEventListener( con.gameObject, onClickContent );
			}
			
			m_child[i] = con;
		}
		
		m_grid.repositionNow = true;
	}
	
	public void Show()
	{
	}
	
	//--- click responder function ...
	void onClickExit( GameObject go )
	{
		playSound( 0 );
		OnOut();
	}
	
	void onClickContent( GameObject go )
	{
		UIPanelAliceContent con = go.GetComponent<UIPanelAliceContent>();
		if( con != null )
		{
			playSound( 0 );
			UIPanelUpgrade panel = GameRoom.GetRoom().GetPanel<UIPanelUpgrade>("PanelUpgrade");
			panel.ShowAlice( con );
		}
	}

	void onClickBuyCoin( GameObject go )
	{
		playSound( 0 );
		UIPanelCash panel = GameRoom.GetRoom().GetPanel<UIPanelCash>("PanelCash");
		panel.Show();
	}
}
