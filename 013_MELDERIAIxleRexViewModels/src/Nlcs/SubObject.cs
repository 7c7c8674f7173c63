/*
 * Represents one editable row whose value is stored by the owner and reached only through the
 * delegates passed in. The owner also supplies the validate, name-refresh, add-row and clear-row
 * callbacks. Setting Value writes it, validates, refreshes the name and, for non-empty text, asks
 * for a new row. Update instead writes the value with a given validity and runs none of those
 * callbacks.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Nlcs
{
	public class SubObject : ViewModelBase, ISubObject
	{
		/// <summary>
		/// The value is never cached here, so Value reflects the owner's storage on every read.
		/// </summary>
		private readonly Func<string> _getValue;
		private readonly Action<string> _setValue;
		private readonly Action<ISubObject> _validate;
		private readonly Action _refreshName;
		private readonly Action<ISubObject> _addRow;
		private readonly Action<ISubObject> _clearRow;

		private string _invalidReasonPhrase;
		private bool _isValid;
		private bool _canRemove;

		public SubObject(Func<string> getValue, Action<string> setValue, Action<ISubObject> validate, Action refreshName, Action<ISubObject> addRow, Action<ISubObject> clearRow, bool canRemove)
		{
			_getValue = getValue;
			_setValue = setValue;
			_validate = validate;
			_refreshName = refreshName;
			_addRow = addRow;
			_clearRow = clearRow;
			CanRemove = canRemove;

			// Hands this row to the owner's clear delegate; the command parameter is ignored.
			ClearRow = new RelayCommand(
				_ =>
				{
					_clearRow(this);
				}
			);

			// The row counts as valid until the validate callback or Update says otherwise.
			_isValid = true;
		}

		public ICommand ClearRow { get; set; }

		public string Value
		{
			get
			{
				return _getValue();
			}
			set
			{
				_setValue(value);

				// These run after _setValue, so validation and the name refresh see the new text;
				// null or empty text skips _addRow, so clearing a row does not request another.
				Validate();
				_refreshName();

				if (!string.IsNullOrEmpty(value))
				{
					_addRow(this);
				}
			}
		}

		public bool IsValid
		{
			get
			{
				return _isValid;
			}
			set
			{
				_isValid = value;
				NotifyPropertiesChanged(nameof(IsValid));
			}
		}

		public string InvalidReasonPhrase
		{
			get
			{
				return _invalidReasonPhrase;
			}
			set
			{
				_invalidReasonPhrase = value;
				NotifyPropertiesChanged(nameof(InvalidReasonPhrase));
			}
		}

		public bool CanRemove
		{
			get
			{
				return _canRemove;
			}
			set
			{
				_canRemove = value;
				NotifyPropertiesChanged(nameof(CanRemove));
			}
		}

		public void Validate()
		{
			_validate(this);
		}

		/// <summary>
		/// Skips validation, name refresh and row adding; Value's setter raises no change
		/// notification, so one is raised here explicitly after the write.
		/// </summary>
		public void Update(string newValue, bool newIsValid, string newInvalidReasonPhrase)
		{
			_setValue(newValue);
			IsValid = newIsValid;
			InvalidReasonPhrase = newInvalidReasonPhrase;

			NotifyPropertiesChanged(nameof(Value));
		}
	}
}
