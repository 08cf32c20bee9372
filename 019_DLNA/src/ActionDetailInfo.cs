/*
 * Holds a set of Action descriptions and a map from type name to data type, and answers whether a
 * given action name is among those actions.
 */
using System;
using System.Collections.Generic;

namespace DLNA
{
    public class ActionDetailInfo
    {
        /// <summary>
        /// 주어진 액션 상세 정보
        /// </summary>
        public List<Action> ActionList { get; set; }

        /// <summary>
        /// string : type name
        /// string : data type
        /// </summary>
        public Dictionary<string, string> DataTypeDic { get; set; }

        public ActionDetailInfo()
        {
            this.ActionList = new List<Action>();
            this.DataTypeDic = new Dictionary<string, string>();
        }

        public ActionDetailInfo(List<Action> actionList
            , Dictionary<string, string> dataTypeDic)
        {
            this.ActionList = actionList;
            this.DataTypeDic = dataTypeDic;
        }

        /// <summary>
        /// Compares names case-insensitively by lowercasing both sides, so "play" matches "Play".
        /// An empty list gives false, and a null name or a null action name throws.
        /// </summary>
        public bool Support(string name)
        {
            foreach (Action action in this.ActionList)
            {
                if (action.Name.ToLower() == name.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
