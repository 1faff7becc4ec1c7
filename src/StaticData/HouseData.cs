/*
 * Decrypts and parses the house XML table into a list of iHouse entries, one per run of
 * consecutive rows sharing a Type, in file order. Point and Cost pile up per row in the shared
 * lists, while same-type rows update m_current's unlock wave and cap. When a row of a new type
 * ends, the finished run is copied into m_current, appended to m_arrData and replaced by a fresh
 * iHouse. The singleton loads everything on first access to Instance.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace StaticData 
{
	public class iHouse
    {
        public int normalMaxLv;
		public AntiHackInt[] Point ; 
        public AntiHackInt[] Cost ;
        public AntiHackInt UnlockWave = new AntiHackInt(0) ;

        /// <summary>
        /// The loop runs over point's count; the loader fills both lists together.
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

        public int MaxLv { get { return define._hard == 0 ? normalMaxLv : Point.Length ; } }
    }

	public class HouseData
	{
		private static HouseData m_instance;

		/// <summary>
		/// Indexed by the run's position in the file, not by Type.
		/// </summary>
		private List<iHouse> m_arrData = new List<iHouse>();

		private List<int> arrPoint = new List<int>();
		private List<int> arrCost = new List<int>();

		private iHouse m_current = new iHouse();

		public HouseData()
		{
			LoadHouseInfoData() ;
		}

        public static HouseData Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new HouseData();
  
                }
                return m_instance;
            }
        }

		/// <summary>
		/// Hands out the list itself, not a copy.
		/// </summary>
		public List<iHouse> GetData { get { return m_arrData; } }

		void LoadHouseInfoData()
		{
			TextAsset asset = Resources.Load<TextAsset> ("data/InfoHouse");
			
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
                            // Only a row continuing the previous type reaches the first SetData.
                            // The first row of each run adds just Point and Cost, which are
                            // appended after any flush.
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

                // Flushes the last run once the file ends; this overload does not use its type
                // argument.
                SetData(currentType);
			}
		}

        private void SetData(int type, int lv, int unlockLv, int mode)
        {
            m_current.UnlockWave.Int = unlockLv;
			// A row of Type 3 sets the cap to 3 whatever its Mode or Lv. Other types take the
			// level before the first positive Mode, so Mode turning 1 at Lv 4 gives 3.
			if (type == 3)
				m_current.normalMaxLv = 3;
			else if (m_current.normalMaxLv == 0 && mode > 0)
            {
                m_current.normalMaxLv = lv - 1;
            }
        }

        private void SetData(int type)
        {
            // Read copies into new arrays, so clearing the lists next leaves the stored run
            // unchanged.
            m_current.Read(arrPoint, arrCost) ;
            m_arrData.Add(m_current) ;
            arrPoint.Clear();
            arrCost.Clear();
            m_current = new iHouse();
        }
	}
}
