/*
 * Decrypts and parses the army XML table into a list of iArmy entries, one per run of consecutive
 * rows sharing a Type, in file order. Each row's AttackPoint, HealthPoint and Cost pile up in the
 * shared lists while m_current collects the run's unlock wave and cap. When a row of a new type
 * ends, the run is copied into m_current and appended, and a fresh m_current begins. One-row runs
 * are handled so they still get their own unlock wave and a cap of 1.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace StaticData
{
    public class iArmy
    {
        public int normalMaxLv;
        public AntiHackInt[] AttackPoint;
        public AntiHackInt[] HealthPoint;
        public AntiHackInt[] Cost;
        public AntiHackInt UnlockWave = new AntiHackInt(0);

        public void Read(List<int> attack, List<int> health, List<int> cost)
        {
            AttackPoint = new AntiHackInt[attack.Count];
            HealthPoint = new AntiHackInt[health.Count];
            Cost = new AntiHackInt[cost.Count];
            // The loop follows health's count; the loader adds to all three lists together, so
            // their lengths match.
            for (int i = 0; i < health.Count; i++)
            {
                AttackPoint[i] = new AntiHackInt(0);
                HealthPoint[i] = new AntiHackInt(0);
                Cost[i] = new AntiHackInt(0);

                AttackPoint[i].Int = attack[i];
                HealthPoint[i].Int = health[i];
                Cost[i].Int = cost[i];
            }
        }

        public int MaxLv { get { return define._hard == 0 ? normalMaxLv : AttackPoint.Length; } }
    }

    public class ArmyData
    {
        private static ArmyData m_instance;

        /// <summary>
        /// Entries are stored by position in the file, not by Type, so index i is the i-th run.
        /// </summary>
        private List<iArmy> m_arrData = new List<iArmy>();

        private List<int> arrAttackPoint = new List<int>();
        private List<int> arrHealthPoint = new List<int>();
        private List<int> arrCost = new List<int>();

        private iArmy m_current = new iArmy();

        public ArmyData()
        {
            LoadArmyInfoData();
        }

        public static ArmyData Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new ArmyData();

                }
                return m_instance;
            }
        }

        /// <summary>
        /// Returns the list itself, so changes made by callers alter the shared data.
        /// </summary>
        public List<iArmy> GetData { get { return m_arrData; } }

        public int[] GetUnlockWave()
        {
            int[] ret = new int[m_arrData.Count];

            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = m_arrData[i].UnlockWave.Int;
            }

            return ret;
        }

        void LoadArmyInfoData()
        {
            TextAsset asset = Resources.Load<TextAsset>("data/InfoArmy");

            if (asset != null)
            {
                // 목록 태그 여부
                bool isTable1 = false;
                int currentType = 0;
                int currentLv = 0;
                int currentUnlockLv = 0;
                int currentMode = 0;
                int type = 0;
                int lv = 0;
                int unlockLv = 0;
                int mode = 0;
                int attackPoint = 0;
                int healthPoint = 0;
                int cost = 0;

                string xmlContent = PnixCommon.PushEncryptor.Decrypt(asset.text);

                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xmlContent));
                XmlReader stream = XmlReader.Create(ms);

                while (stream.Read())
                {
                    if (stream.Name == "Table1")
                    {
                        if (stream.NodeType == XmlNodeType.Element)
                        {
                            isTable1 = true;
                            // At a row's start the locals still hold the previous row's values,
                            // which are saved here so that a finished one-row run can receive its
                            // own values later.
                            currentType = type;
                            currentLv = lv;
                            currentUnlockLv = unlockLv;
                            currentMode = mode;
                        }
                        else if (stream.NodeType == XmlNodeType.EndElement)
                        {
                            isTable1 = false;
                            if (type == currentType)
                                SetData(type, lv, unlockLv, mode);
                            else
                            {
                                // A one-row run never reached the same-type branch, so its saved
                                // values are applied now and its cap is forced to 1, overwriting
                                // any lv - 1. For example, with types 0,0,1,2, when the type-2 row
                                // ends the type-1 run holds one entry, gets that row's UnlockWave
                                // and cap 1, and is flushed.
                                if (arrAttackPoint.Count <= 1)
                                {
                                    SetData(currentType, currentLv, currentUnlockLv, currentMode);
                                    m_current.normalMaxLv = 1;
                                }
                                SetData(currentType);
                            }

                            // This row's values are added after any flush, so they open the next
                            // run.
                            arrAttackPoint.Add(attackPoint);
                            arrHealthPoint.Add(healthPoint);
                            arrCost.Add(cost);
                        }
                    }

                    if (isTable1)
                    {
                        if (stream.NodeType == XmlNodeType.Element)
                        {
                            if (stream.Name == "Type") { if (stream.Read()) { type = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "Lv") { if (stream.Read()) { lv = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "AttackPoint") { if (stream.Read()) { attackPoint = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "HealthPoint") { if (stream.Read()) { healthPoint = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "Cost") { if (stream.Read()) { cost = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "UnlockWave") { if (stream.Read()) { unlockLv = Convert.ToInt32(stream.Value); } }
                            else if (stream.Name == "Mode") { if (stream.Read()) { mode = Convert.ToInt32(stream.Value); } }
                        }
                    }
                }

                // Flushes the last group after the loop. A one-row last group gets its own values
                // and cap here too.
                if (arrAttackPoint.Count <= 1)
                {
                    // After the loop, lv, unlockLv and mode still hold the last row, which is the
                    // only row of a one-row last run.
                    SetData(currentType, lv, unlockLv, mode);
                    m_current.normalMaxLv = 1;
                }
                // Neither SetData overload uses its type argument, so a run's place in the list
                // depends only on order.
                SetData(currentType);
            }
        }

        private void SetData(int type, int lv, int unlockLv, int mode)
        {
            // Every same-type row overwrites the unlock wave, so the run's last row wins. The cap
            // is the level before the first positive Mode: Lv 1 to 7 with Mode 0 and then Lv 8
            // with Mode 1 gives 7.
            m_current.UnlockWave.Int = unlockLv;
            if (m_current.normalMaxLv == 0 && mode > 0)
            {
                m_current.normalMaxLv = lv - 1;
            }
        }

        private void SetData(int type)
        {
            // Read copies into new arrays, so clearing the lists afterward leaves the stored entry
            // intact.
            m_current.Read(arrAttackPoint, arrHealthPoint, arrCost);
            m_arrData.Add(m_current);
            arrAttackPoint.Clear();
            arrHealthPoint.Clear();
            arrCost.Clear();
            m_current = new iArmy();
        }
    }
}
