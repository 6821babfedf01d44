/*
 * Maps each application group to an ordered list of analogue applications, so a position in that
 * list converts to an enAnaApp value and back, and the list length gives the group's count. The
 * constructor fills one ArrayList per group; IndexToApp, AppToIndex and GetMaxApp then read those
 * lists, using the group enum cast to int as the slot.
 */
using System;
using System.Collections;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// List of application group depending on applicability
	/// </summary>
	public class sAppGroup
	{
		/// <summary>
		/// Each value doubles as a slot in m_arlAppGroup, and NUM_AGS, kept last, sizes the array
		/// at 5, so new groups go before it.
		/// </summary>
		public enum enAppGroup {
			AG_DEPTHTRANS,
			AG_PRESTRANS,
			AG_VOLTCURR,
			AG_CHLORINE,
			APP_GROUP_FLOW,
			NUM_AGS
		}

		/// <summary>
		/// Entries are boxed enAnaApp values and are read back with a cast.
		/// </summary>
		private ArrayList[]			m_arlAppGroup;

		public sAppGroup()
		{
			// The constructor fills every slot below NUM_AGS, so no lookup meets a null list.
			m_arlAppGroup = new ArrayList[(int)enAppGroup.NUM_AGS];
			m_arlAppGroup[(int)enAppGroup.AG_DEPTHTRANS] = new ArrayList();
			m_arlAppGroup[(int)enAppGroup.AG_DEPTHTRANS].Add(enAnaApp.APP_DEPTH);
			m_arlAppGroup[(int)enAppGroup.AG_DEPTHTRANS].Add(enAnaApp.APP_RECTWEIR);
			m_arlAppGroup[(int)enAppGroup.AG_DEPTHTRANS].Add(enAnaApp.APP_CONSTRECTWEIR);
			m_arlAppGroup[(int)enAppGroup.AG_DEPTHTRANS].Add(enAnaApp.APP_VNOTCHWEIR);
			m_arlAppGroup[(int)enAppGroup.AG_DEPTHTRANS].Add(enAnaApp.APP_VENTURI);
			m_arlAppGroup[(int)enAppGroup.AG_DEPTHTRANS].Add(enAnaApp.APP_POLYNOMIAL);

			// List order defines the index: here index 0 is APP_PRESSURE and index 1 is
			// APP_RECTWEIR, so reordering changes which application each index means.
			m_arlAppGroup[(int)enAppGroup.AG_PRESTRANS] = new ArrayList();
			m_arlAppGroup[(int)enAppGroup.AG_PRESTRANS].Add(enAnaApp.APP_PRESSURE);
			m_arlAppGroup[(int)enAppGroup.AG_PRESTRANS].Add(enAnaApp.APP_RECTWEIR);
			m_arlAppGroup[(int)enAppGroup.AG_PRESTRANS].Add(enAnaApp.APP_CONSTRECTWEIR);
			m_arlAppGroup[(int)enAppGroup.AG_PRESTRANS].Add(enAnaApp.APP_VNOTCHWEIR);
			m_arlAppGroup[(int)enAppGroup.AG_PRESTRANS].Add(enAnaApp.APP_VENTURI);
			m_arlAppGroup[(int)enAppGroup.AG_PRESTRANS].Add(enAnaApp.APP_POLYNOMIAL);

			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR] = new ArrayList();
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_DEPTH);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_PRESSURE);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_FLOW);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_TEMPERATURE);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_CHLORINE);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_VOLUME);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_COLOUR);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_TURBIDITY);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_REDOX);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_PH);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_DISSOLVED_OXYGEN);
			m_arlAppGroup[(int)enAppGroup.AG_VOLTCURR].Add(enAnaApp.APP_CONDUCTIVITY);

			m_arlAppGroup[(int)enAppGroup.AG_CHLORINE] = new ArrayList();
			m_arlAppGroup[(int)enAppGroup.AG_CHLORINE].Add(enAnaApp.APP_CHLORINE);

			m_arlAppGroup[(int)enAppGroup.APP_GROUP_FLOW] = new ArrayList();
			m_arlAppGroup[(int)enAppGroup.APP_GROUP_FLOW].Add(enAnaApp.APP_FLOW);
		}
		/// <summary>
		/// Convert application index to application enumeration
		/// </summary>
		/// <param name="a_enAppGroup">application group</param>
		/// <param name="a_intIndex">Application index</param>
		/// <returns>enumerated application</returns>
		public enAnaApp IndexToApp(enAppGroup a_enAppGroup, int a_intIndex)
		{
			// An index outside the group's list makes ArrayList throw ArgumentOutOfRangeException
			// rather than return a default.
			return (enAnaApp)m_arlAppGroup[(int)a_enAppGroup][a_intIndex];
		}
		/// <summary>
		/// Convert enumerated application to application index
		/// </summary>
		/// <param name="a_enAppGroup">Application group</param>
		/// <param name="a_enAnaApp">Enumerated application</param>
		/// <returns>application index</returns>
		public int AppToIndex(enAppGroup a_enAppGroup, enAnaApp a_enAnaApp)
		{
			// Linear search by position, so the result for a group matches what IndexToApp expects
			// back.
			for (int i = 0; i < m_arlAppGroup[(int)a_enAppGroup].Count; i++)
			{
				if ((enAnaApp)m_arlAppGroup[(int)a_enAppGroup][i] == a_enAnaApp)
					return i;
			}

			// Not found also yields 0, the same as the first entry; for example,
			// AppToIndex(AG_CHLORINE, APP_FLOW) returns 0.
			return 0;
		}
		/// <summary>
		/// Get number of application handled by the group
		/// </summary>
		/// <param name="a_enAppGroup">Application group</param>
		/// <returns>number of applications within group</returns>
		public int GetMaxApp(enAppGroup a_enAppGroup)
		{
			// For example, 12 for AG_VOLTCURR, 6 for AG_DEPTHTRANS and 1 for AG_CHLORINE.
			return m_arlAppGroup[(int)a_enAppGroup].Count;
		}
	}
}
