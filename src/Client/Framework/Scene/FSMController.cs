/*
 * Holds named states for one entity, with a single current state that receives forwarded updates
 * and touches. AddState gives every state the same entity, and ChangeState ends the current state
 * before starting the next one.
 */
using System.Collections.Generic;

namespace Client.Framework.Scene
{
    /// <summary>
    /// 名前で切り替える状態機械。ChangeState はその場で今の状態の OnDestroy、次の状態の OnStart(param) を呼ぶ
    /// </summary>
    public class FSMController<T>
    {
        private T entity;
        private Dictionary<string, FSMState<T>> stateDict = new Dictionary<string, FSMState<T>>();
        private FSMState<T> currentState;

        /// <summary>
        /// Null until the first ChangeState.
        /// </summary>
        public string currentStateName { get; private set; }

        public FSMController(T entity)
        {
            this.entity = entity;
        }

        public void AddState(string stateName, FSMState<T> state)
        {
            state.entity = entity;
            // Adding a name that already exists replaces the earlier state.
            stateDict[stateName] = state;
        }

        public void ChangeState(string stateName, object param = null)
        {
            if (currentState != null)
            {
                currentState.OnDestroy();
            }
            currentStateName = stateName;
            // An unknown name throws KeyNotFoundException after the old state's OnDestroy has
            // already run and after currentStateName already shows the new name.
            currentState = stateDict[stateName];
            currentState.OnStart(param);
        }

        public void OnUpdate()
        {
            // Before the first ChangeState nothing is forwarded.
            if (currentState != null)
            {
                currentState.OnUpdate();
            }
        }

        public void OnTouched(int type, int value)
        {
            if (currentState != null)
            {
                currentState.OnTouched(type, value);
            }
        }
    }
}
