/*
 * Base class for states, with empty virtual hooks so subclasses override only what they need;
 * entity is set by FSMController.AddState.
 */
namespace Client.Framework.Scene
{
    /// <summary>
    /// FSMController の状態の一つ。entity は持ち主 (シーン)
    /// </summary>
    public class FSMState<T>
    {
        /// <summary>
        /// Assigned by AddState, not by the constructor, so it is unset until the state is added.
        /// </summary>
        protected internal T entity;

        public virtual void OnStart(object param)
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnTouched(int type, int value)
        {
        }
    }
}
