/*
 * A bindable copy of one shift's arrow board entry, holding its id and ArrowBoard text. Update
 * copies both values from a ShiftArrowBoardModel. Each setter raises a change only when the value
 * actually differs.
 */
namespace DorraNor.ViewModels.Shift
{
    using System;
    using NodaTime;
    using RennoNia.Models;
    using RennoNia.Models.Extensions;
    using RennoNia.Models.Shift;
    using DorraNor;

    public class ShiftArrowBoardViewModel : ViewModelBase
    {
        #region variables
        private int _ShiftArrowBoardId;
        private string _ArrowBoard;
        #endregion

        #region objects
        public int ShiftArrowBoardId
        {
            get => this._ShiftArrowBoardId;
            set
            {
                if (this._ShiftArrowBoardId == value)
                {
                    return;
                }

                this._ShiftArrowBoardId = value;
                RaisePropertyChanged(BindablePropertyChange.ShiftArrowBoardId);
            }
        }

        public string ArrowBoard
        {
            get => this._ArrowBoard;
            set
            {
                if (string.Equals(_ArrowBoard, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _ArrowBoard = value;
                RaisePropertyChanged(BindablePropertyChange.ArrowBoard);
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Unlike the other shift view models, there is no Initialize and no command, because
        /// nothing here reacts to the user.
        /// </summary>
        public ShiftArrowBoardViewModel()
        {
        }
        #endregion

        #region methods
        /// <summary>
        /// Each value goes through its setter, so repeating an Update with the same model raises no
        /// notifications.
        /// </summary>
        public void Update(ShiftArrowBoardModel model)
        {
            this.ShiftArrowBoardId = model.ShiftArrowBoardId;
            this.ArrowBoard = model.ArrowBoard;
        }
        #endregion

        #region events

        #endregion
    }
}
