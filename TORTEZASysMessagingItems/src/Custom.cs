/*
 * Holds a schedule's start-date and end-date text and an integer duration as plain serializable
 * properties with no validation; Dispose clears only the two strings.
 */
using System;
namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    ///SysMessagingItems Framework SysMessagingItemsEntity 
    /// </summary>
    [System.Serializable()]
    public class Custom : IDisposable
    {

        #region Variables

        /// <summary>
        /// Kept as raw text, so no date format is checked when it is set.
        /// </summary>
        private string m_strRepeatStartDates;
        private string m_strRepeatEndDates;
        /// <summary>
        /// Stays 0 until set, and Dispose leaves it unchanged.
        /// </summary>
        private int m_intDuration;

        #endregion

        #region Properties

        /// <summary>
        /// 检查计划开始日期
        /// </summary>
        public string RepeatStartDates
        {
            get { return m_strRepeatStartDates; }
            set { m_strRepeatStartDates = value; }
        }
        /// <summary>
        /// 检查计划结束日期
        /// </summary>
        public string RepeatEndDates
        {
            get { return m_strRepeatEndDates; }
            set { m_strRepeatEndDates = value; }
        }
        /// <summary>
        ///检查计划执行时间
        /// </summary>
        public int Duration
        {
            get { return m_intDuration; }
            set { m_intDuration = value; }
        }

        #endregion

        #region 资源释放
        /// <summary> 
        /// 资源释放函数
        /// </summary> 
        public void Dispose()
        {
            // After Dispose both date getters return null, yet the object remains usable, and
            // calling Dispose again is harmless.
            m_strRepeatStartDates = null;
            m_strRepeatEndDates = null;
        }

        #endregion

    }
}
