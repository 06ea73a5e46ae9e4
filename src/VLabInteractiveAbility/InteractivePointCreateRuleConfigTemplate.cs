/*
 * Config record holding a state id, its condition states as one string, and a count. The
 * parameterless constructor leaves all three fields at their default values.
 */
using UnityEngine;

namespace VLabInteractiveAbility
{
    public class InteractivePointCreateRuleConfigTemplate
    {
        public string stateId;
        public string conditionStates;
        public int stateNum;

        public InteractivePointCreateRuleConfigTemplate()
        {
        }

        public InteractivePointCreateRuleConfigTemplate(string id, string states, int num)
        {
            stateId = id;
            conditionStates = states;
            stateNum = num;
        }
    }
}
