/// <summary>
/// Stores a uint XORed with a random key from 1 to 999, keeping its high and low 16-bit halves in
/// two fields at swapped positions. Int rebuilds and un-XORs it; for example, value 5 with key 3
/// stores 6 as 0 and 0x60000, rebuilds 6, and 6 ^ 3 gives 5.
/// </summary>
public class AntiHackInt
{
	private uint m_foreInt;
	private uint m_backInt;

	private uint m_xorKey;

	private bool bIsInit;

	private static System.Random _Random = new System.Random(System.DateTime.Now.Millisecond);

	public AntiHackInt(uint val = 0)
	{
		Init (val);
	}

	public void Init(uint value)
	{
		m_foreInt = 0;
		m_backInt = 0;

		m_xorKey = (uint)_Random.Next(1, 1000);

		uint tmp = value ^ m_xorKey;

		m_foreInt = (tmp & 0xffff0000) >> 16;
		m_backInt = (tmp & 0x0000ffff) << 16;

		bIsInit = true;
	}

	// accessors
	public int Int
	{
		get
		{
			if ( !bIsInit )
			{
				Init(0);
			}
		
			uint value = m_foreInt << 16 | m_backInt >> 16;

			value = value ^ m_xorKey;

			return (int)value;
		}
		set
		{
			if ( !bIsInit )
			{
				Init((uint)value);
			}
			else
			{
				uint tmp = (uint)value ^ m_xorKey;

				m_foreInt = (tmp & 0xffff0000) >> 16;
				m_backInt = (tmp & 0x0000ffff) << 16;
			}
		}
	}	
}
