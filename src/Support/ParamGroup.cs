/*
 * Holds a named group of ParamProperty items that belongs to an Inverter, along with English and
 * Chinese full names and a read-only flag; GroupFullName picks the name that matches the current
 * thread culture.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Pelleren.Support
{
    /// <summary>
    /// Definition for each param group item
    /// </summary>
    public class ParamGroup
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ParamGroup(Inverter parentInverter, String groupName)
        {
            // Created here so that ParamList is never null; callers add and remove items through
            // the returned list itself.
            paramList = new List<ParamProperty>();

            this.parentInverter = parentInverter;
            this.groupName = groupName;
        }

        private List<ParamProperty> paramList;
        public List<ParamProperty> ParamList { get { return paramList; } }

        protected Inverter parentInverter;
        public Inverter ParentInverter { get { return parentInverter; } }

        
        private String groupName = "";
        private String groupFullNameEn = "";
        private String groupFullNameZh = "";

        private bool groupReadonly = false;

        public event GroupUpdatedHandler groupDataChanged;

        public String GroupName { get { return groupName; } set { groupName = value; } }
        public String GroupFullName
        {
            get
            {
                // Only the two-letter language of CurrentCulture is checked, so zh-CN and zh-TW
                // both get the Chinese name, and every other culture gets the English one, which
                // is empty until set.
                if (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "zh")
                {
                    return GroupFullNameZh;
                }
                else
                {
                    return GroupFullNameEn;
                }
            }
        } 
        public String GroupFullNameEn
        {
            get
            {
                return groupFullNameEn;
            }
            set
            {
                groupFullNameEn = value;
            }
        }
		public String GroupFullNameZh
        {
            get
            {
                return groupFullNameZh;
            }
            set {
                groupFullNameZh = value;
            }
        }

        
        public bool GroupReadonly
        {
            get
            {
                return groupReadonly;
            }
            set
            {
                groupReadonly = value;
            }
        }
    }
}
