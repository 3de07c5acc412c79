/*
 * Declares the delegate type of IProber's OperatorRequest event and its arguments: a description
 * of the required operator action, an attempt count, and two settable flags for whether operator
 * help is allowed and whether to cancel the operation.
 */
using System;

namespace DeviceDriverRoles
{
    public delegate void OperatorInteractionRequiredDelegate(object sender, OperatorInteractionRequiredEventArgs aEventArgs);

    
    public class OperatorInteractionRequiredEventArgs : EventArgs
    {
        #region Constructeurs

        /// <summary>
        /// This overload leaves NumberOfOperationAttempts at its default of 1.
        /// </summary>
        public OperatorInteractionRequiredEventArgs(string aReqInteractionDescription)
        {
            RequiredOperatorAction = aReqInteractionDescription;
        }
        
        /// <summary>
        /// The count is stored as given; zero or negative values are not rejected.
        /// </summary>
        public OperatorInteractionRequiredEventArgs(string aReqInteractionDescription, int aNumberOfOperationAttempts)
        {
            RequiredOperatorAction = aReqInteractionDescription;
            NumberOfOperationAttempts = aNumberOfOperationAttempts;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Starts true, so help is allowed unless a handler sets it false.
        /// </summary>
        private bool _AllowOperatorToHelp = true;
        public bool AllowOperatorToHelp
        {
            get
            {
                return _AllowOperatorToHelp;
            }
            set
            {
                _AllowOperatorToHelp = value;
            }
        }

        public string RequiredOperatorAction { get; set; }

        private int _NumberOfOperationAttempts = 1;
        public int NumberOfOperationAttempts
        {
            get
            {
                return _NumberOfOperationAttempts;
            }
            set
            {
                _NumberOfOperationAttempts = value;
            }
        }

        /// <summary>
        /// Also starts true, so it reads true unless a handler sets it false.
        /// </summary>
        private bool _DoCancelOperation = true;
        public bool DoCancelOperation
        {
            get
            {
                return _DoCancelOperation;
            }
            set
            {
                _DoCancelOperation = value;
            }
        }
        #endregion
    }
}
