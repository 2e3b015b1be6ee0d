/*
 * Base for actions that run a handler on matching input. A subclass tests input against Data in
 * ShouldFire. Fire calls the handler only while the action is armed, disarms a one-shot action
 * after it fires and sets HasFired. Sorting uses the stored data, which the constructor requires
 * to be non-null.
 */
using System;
using PRIRORA.NetworkTypes.InputActionLib;



namespace PRIRORA.TalbeVik.InputActionLib
{
    public abstract class InputAction : ActionBase<InputActionEventArgs>
    {
        public delegate void FireHandler(object o, InputDataEventArgs e);

        private readonly IInputActionData _data;
        private readonly FireHandler _fireHandler;

        public sealed override IComparable SortOn => Data;

        protected internal InputAction(int uid, IInputActionData data, FireHandler fireHandler, bool armed, bool oneShot)
            : base(uid, armed, oneShot)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
            _fireHandler = fireHandler;
        }

        public IInputActionData Data
        {
            get { return _data; }
        }

        // The copied firehandler is necessary as we may receive multiple fire events per frame.
        // We can not copy across frames as after each fire frame, the event set is reset.
        public void Fire(InputDataEventArgs input)
        {
            if (Armed == false)
            {
                return;
            }

            FireHandler fireHandler = _fireHandler;
            // A null handler only skips the call; arming and HasFired are still updated below.
            fireHandler?.Invoke(this, input);

            if (OneShot)
            {
                Armed = false;
            }

            HasFired = true;
        }

        public FireHandler GetFireHandler()
        {
            return _fireHandler;
        }



        public abstract bool ShouldFire(IInputActionData inputData);

        public override string ToString()
        {
            return base.ToString() + " Armed:" + Armed + " OneShot:" + OneShot + " Fired:" + HasFired + " Data:" + _data?.ToString();
        }
    }
}
