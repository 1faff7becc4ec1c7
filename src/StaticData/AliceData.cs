/*
 * Decrypts and parses the Alice XML table into one iAlice per type, each with per-level Point and
 * Cost values, an unlock wave and a normal-mode level cap. Rows are read in file order, and
 * consecutive rows of the same Type form a group whose values pile up in arrPoint and arrCost.
 * When a row of another type ends, the group is flushed into the iAlice field picked by its type
 * index. The singleton loads everything on first access to Instance.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace StaticData 
{
	public class iAlice
    {
        public int normalMaxLv;
		public AntiHackInt[] Point ; 
        public AntiHackInt[] Cost ;
        public AntiHackInt UnlockWave = new AntiHackInt(0) ;

        /// <summary>
        /// Replaces any earlier arrays with new AntiHackInt copies; the loop follows point's count,
        /// so cost must be at least as long, which holds because the loader fills both together.
        /// </summary>
        public void Read(List<int> point, List<int> cost)
        {
            Point = new AntiHackInt[point.Count] ;
            Cost = new AntiHackInt[cost.Count] ;
            for (int i = 0; i < point.Count; i++)
            {
				Point[i] = new AntiHackInt(0) ;
				Cost[i] = new AntiHackInt(0) ;

				Point[i].Int = point[i] ;
				Cost[i].Int = cost[i] ;
            }
        }

        /// <summary>
        /// When define._hard is 0 the loader's normalMaxLv applies; otherwise every loaded level is
        /// allowed.
        /// </summary>
        public int MaxLv { get { return define._hard == 0 ? normalMaxLv : Point.Length ; } }
    }

	public class AliceData
	{
		private static AliceData m_instance;

	    public iAlice catt = new iAlice() ;
	    public iAlice gatt = new iAlice() ;
	    public iAlice hp = new iAlice() ;
	    public iAlice cshot = new iAlice() ;
	    public iAlice slash = new iAlice() ;
	    public iAlice mgun = new iAlice() ;
	    public iAlice cake = new iAlice() ;
	    public iAlice hammer = new iAlice() ;
	    public iAlice train = new iAlice() ;

		public AliceData()
		{
            // weaponCost is already allocated by its field initializer, which runs before this
            // body.
            weaponCost[0] = new AntiHackInt(5000) ;
            weaponCost[1] = new AntiHackInt(22000) ;
			LoadAliceInfoData() ;
		}

        public static AliceData Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new AliceData();
  
                }
                return m_instance;
            }
        }

        public AntiHackInt[] weaponCost = new AntiHackInt[2] ;
        private List<int> arrPoint = new List<int>();
        private List<int> arrCost = new List<int>();
		void LoadAliceInfoData()
		{
			TextAsset asset = Resources.Load<TextAsset> ("data/InfoAlice");
			
			if (asset != null) 
			{
                // 목록 태그 여부
                bool isTable1 = false;
                int currentType = 0;
                int type = 0;
                int lv = 0;
                int unlockLv = 0;
                int mode = 0;
                int point = 0;
                int cost = 0;

				string xmlContent = PnixCommon.PushEncryptor.Decrypt (asset.text);

                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xmlContent));
                XmlReader stream = XmlReader.Create(ms);

                while (stream.Read())
                {
                    if (stream.Name == "Table1")
                    {
                        if (stream.NodeType == XmlNodeType.Element)
                        {
                            isTable1 = true;
                            // The new row's Type has not been read yet, so this keeps the previous
                            // row's type.
                            currentType = type;
                        }
                        else if (stream.NodeType == XmlNodeType.EndElement)
                        {
                            isTable1 = false;
                            // A row continuing the previous type updates the group's unlock wave
                            // and cap; a type change first flushes the finished group to
                            // currentType, and only then are this row's Point and Cost added,
                            // opening the next group. A group's first row thus supplies only Point
                            // and Cost.
                            if (type == currentType)
                                SetData(type, lv, unlockLv, mode);
                            else
                                SetData(currentType);

                            arrPoint.Add(point);
                            arrCost.Add(cost);
                        }
                    }

                    if (isTable1)
                    {
                        if (stream.NodeType == XmlNodeType.Element)
                        {
                            if (stream.Name == "Type") { if (stream.Read()) { type = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "Lv") { if (stream.Read()) { lv = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "Point") { if (stream.Read()) { point = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "Cost") { if (stream.Read()) { cost = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "UnlockWave") { if (stream.Read()) { unlockLv = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "Mode") { if (stream.Read()) { mode = Convert.ToInt32(stream.Value); } }
                        }
                    }
                }

                // Flushes whatever rows remain after the last row, to the last row's type.
                SetData(type);
			}
		}

        private void SetData(int type, int lv, int unlockLv, int mode)
        {
            iAlice[] arr = { catt, gatt, hp, cshot, slash, mgun, cake, hammer, train };
            // The array maps Type 0 to catt through Type 8 to train, and any other type throws
            // IndexOutOfRangeException. UnlockWave is overwritten on each row, so the group's last
            // row wins.
            arr[type].UnlockWave.Int = unlockLv;
            // The cap is the level before the first row with a positive Mode: for example, Lv 1 to
            // 5 with Mode 0 and then Lv 6 with Mode 1 gives 5. Once the cap is nonzero, later rows
            // keep it.
            if (arr[type].normalMaxLv == 0 && mode > 0)
            {
                arr[type].normalMaxLv = lv - 1;
            }
        }

        private void SetData(int type)
        {
            iAlice[] arr = { catt, gatt, hp, cshot, slash, mgun, cake, hammer, train };
            // Read copies the values into new arrays, so clearing the shared lists afterward
            // leaves the stored group intact.
            arr[type].Read(arrPoint, arrCost);
            arrPoint.Clear();
            arrCost.Clear();
        }
	}
}
