/*
 * A base for record-editing forms that step through records one at a time. Find and add commands
 * first check for unsaved changes, then clear the user data sources and turn off the duplicate and
 * remove menus. The four move handlers freeze the form and let the base class handle the event.
 * Unless the form is extended, they then ask the subclass for a row through NavigateRecord,
 * starting from CurrentDataRowPKValue, store it in myCurrentDataRow, display it with
 * LoadDataForDataRow, and stop the event from bubbling further. Subclasses must implement
 * NavigateRecord and CurrentDataRowPKValue, and may override OnDuplicate and OnRemove.
 */
using System;
using System.Data;

using BxPPSLocalization;

using BxLibCore;
using BxLib;

namespace ValmeTor.UISupport
{
	/// <summary>
	/// Zverejnuje klavesove navigacni tlacitka (sipky up/down a figurove zavorky { }).
	/// </summary>
	public abstract class BxPPSFormDANavigable : BxPPSFormDA
	{
		public BxPPSFormDANavigable(BxApplication app, string typeID, string caption, int width, int height, int boxStacks = 1, string udo = null, object instanceParam = null)
			: base( app, typeID, caption, width, height, boxStacks, udo, instanceParam )
		{ }

		//
		// interface pro navigovani:
		//

		/// <summary>
		/// Podle pokynu 'type' najde a vrati odpovidajici zaznam. Datovy radek nesmi
		/// byt detached.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="pkValue"></param>
		/// <param name="resultType"></param>
		/// <returns></returns>
		protected abstract DataRow NavigateRecord(object pkValue, BxNavigationType type, out BxNavigationResultType resultType);

		/// <summary>
		/// Vraci aktualní primární klíč zobrazeného datového rádku. Muze vracet null.
		/// </summary>
		protected abstract object CurrentDataRowPKValue
		{
			get;
		}

		protected override  void OnLoadCompleted()
		{
			base.OnLoadCompleted();
			// Only a form not loaded from SRF gets its add-row, delete-row and navigation menus
			// switched on here; otherwise the existing settings stay.
			if( !LoadedFromSRF )
			{
				EnableMatrixAddRowMenu = true;
				EnableMatrixDeleteRowMenu = true;
				EnableNavigationButtons = true;
			}
		}

		#region BxPPSForm Menu Events

		public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// Declining data loss vetoes the event, and because bubbleEvent.Value is then false
			// the after-action cleanup below is skipped as well.
			if( !CanGoOnWithDataLoss() ) bubbleEvent.Value = false;

			if( !eventData.BeforeAction && bubbleEvent.Value )
			{
				this.EmptyAllBxPPSUserDataSources();
				RedrawScreen();
				this.EnableDuplicateMenu = false;
				this.EnableRemoveMenu = false;
			}

			base.MenuEvent_FindMode(eventData, bubbleEvent);
		}

		public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if( !CanGoOnWithDataLoss() ) bubbleEvent.Value = false;

			// Unlike find mode, the base handler runs before the cleanup here, so the cleanup also
			// depends on any veto the base sets.
			base.MenuEvent_AddMode( eventData, bubbleEvent );
			if( !eventData.BeforeAction && bubbleEvent.Value )
			{
				this.EmptyAllBxPPSUserDataSources();
				RedrawScreen();
				this.EnableDuplicateMenu = false;
				this.EnableRemoveMenu = false;
			}
		}

		public override void MenuEvent_Duplicate(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.MenuEvent_Duplicate(eventData, bubbleEvent);

			// The mode check runs in the before-action phase, so a form that is not in OK mode
			// cancels the duplicate before anything happens, and OnDuplicate runs ahead of the
			// action itself.
			if( eventData.BeforeAction && bubbleEvent.Value )
			{
				if( FormMode != BxFormMode.OKMode )
				{
					App.ShowBlueText( L.DuplicationIsSupportedOnlyInOKModeSaveDataFirst );
					bubbleEvent.Value = false;
				}
				else
				{
					OnDuplicate();
				}
			}
		}

		public virtual bool ConfirmRemoval()
		{
			// Only the first button, Yes, confirms; any other choice returns false and cancels the
			// removal.
			return App.MessageBox( L.DataWillBeDeleted, 1, L.Yes, L.No, null ) == 1;
		}

		public override void MenuEvent_Remove(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.MenuEvent_Remove(eventData, bubbleEvent);

			if( eventData.BeforeAction && bubbleEvent.Value )
			{
				if( FormMode != BxFormMode.OKMode )
				{
					App.ShowBlueText( L.RemovalIsSupportedOnlyInOKModeSaveDataFirst );
					bubbleEvent.Value = false;
				}
				else if( ConfirmRemoval() )
				{
					try
					{
						// The success message appears only when OnRemove returns true; returning
						// false leaves the event unvetoed but shows nothing.
						if( OnRemove() ) App.ShowGreenText( L.RemoveOperationEndedSuccessfully );
					}
					catch (Exception ex)
					{
						// Validation failures are shown to the user and cancel the removal; any
						// other exception is rethrown wrapped with the same message.
						if (ex is BxValidationException)
						{
							DisplayValidationException( (BxValidationException) ex );
							bubbleEvent.Value = false;
						}
						else
							throw new Exception( ex.Message, ex );
					}
				}
				else
				{
					bubbleEvent.Value = false;
				}
			}
		}

		#endregion

		#region Do prace dedicte ODB metody

		protected virtual void OnDuplicate()
		{ }

		protected virtual bool OnRemove()
		{
			return true;
		}

		#endregion

		#region Navigace v zaznamech

		/// <summary>
		/// Overrides fill the form from the row and should call this base so duplicate and remove
		/// become available again.
		/// </summary>
		protected virtual void LoadDataForDataRow(DataRow row)
		{
			this.EnableDuplicateMenu = true;
			this.EnableRemoveMenu = true;
		}

		protected virtual void Navigate(BxNavigationType type)
		{
			// The mode switch comes first, so a fetched row is shown in a browsing mode rather
			// than add or find mode.
			ChangeToOKOrViewMode();

			// The current key, which may be null, is the starting point; resultType tells whether
			// a boundary was reached.
			DataRow	row	= NavigateRecord(CurrentDataRowPKValue, type, out BxNavigationResultType resultType);

			if (row != null)
			{
				myCurrentDataRow = row;
				LoadDataForDataRow(myCurrentDataRow);

				if (resultType == BxNavigationResultType.AtBottom)
					App.ShowBlueText(L.FirstRecord);
				else if (resultType == BxNavigationResultType.AtTop)
					App.ShowBlueText(L.LastRecord);
			}
			else
			{
				// With no row found, the form falls back to find mode with duplicate and remove
				// disabled.
				App.ShowBlueText(L.NoRecordsFound);
				this.FormMode				= BxFormMode.FindMode;
				this.EnableDuplicateMenu	= false;
				this.EnableRemoveMenu		= false;
			}
			
		}

		protected override void OnMoveNext(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			Freeze();

			base.OnMoveNext(eventData, bubbleEvent);

			// A vetoed base handler or an extended form leaves navigation entirely to the base.
			if (bubbleEvent.Value && !base.IsExtendedForm)
			{
				if (CanGoOnWithDataLoss())
				{
					// Add and find mode have no current record, so "next" starts at the first
					// record instead.
					if (FormMode == BxFormMode.AddMode || FormMode == BxFormMode.FindMode)
					{
						Navigate(BxNavigationType.FirstRecord);
					}
					else
					{
						Navigate(BxNavigationType.NextRecord);	
					}

					RedrawScreen();
				}

				// The event is consumed here even when the user declined to lose changes.
				bubbleEvent.Value = false;
			}

			UnFreeze();
		}

		public override void OnMovePrevious(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			Freeze();

			base.OnMovePrevious(eventData, bubbleEvent);

			if (bubbleEvent.Value && !base.IsExtendedForm)
			{
				if (CanGoOnWithDataLoss())
				{
					// With no current record, "previous" starts from the last record.
					if (FormMode == BxFormMode.AddMode || FormMode == BxFormMode.FindMode)
					{
						Navigate(BxNavigationType.LastRecord);
					}
					else
					{
						Navigate(BxNavigationType.PreviousRecord);	
					}

					RedrawScreen();
				}
				bubbleEvent.Value = false;
			}

			UnFreeze();
		}

		public override void OnMoveFirst(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			Freeze();

			base.OnMoveFirst(eventData, bubbleEvent);

			if (bubbleEvent.Value && !base.IsExtendedForm)
			{
				if (CanGoOnWithDataLoss())
				{
					if( FormMode == BxFormMode.AddMode || FormMode == BxFormMode.FindMode )
					{
						Navigate( BxNavigationType.FirstRecord );
					}
					else
					{
						// In browse mode the first record is fetched directly with a null key,
						// bypassing Navigate, so no boundary message is shown. A null result still
						// overwrites myCurrentDataRow but leaves the form's mode and display
						// unchanged.
						myCurrentDataRow = NavigateRecord( null, BxNavigationType.FirstRecord, out BxNavigationResultType resultType );
						if (myCurrentDataRow != null)
						{
							LoadDataForDataRow(myCurrentDataRow);
							// View mode is kept as is; any other browse mode becomes OK mode.
							if (FormMode != BxFormMode.ViewMode)
								this.FormMode = BxFormMode.OKMode;
						}
					}

					RedrawScreen();
				}
				bubbleEvent.Value = false;
			}

			UnFreeze();
		}
 
		public override void OnMoveLast(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			Freeze();

			base.OnMoveLast(eventData, bubbleEvent);

			if (bubbleEvent.Value && !base.IsExtendedForm)
			{
				if (CanGoOnWithDataLoss())
				{
					if (FormMode == BxFormMode.AddMode || FormMode == BxFormMode.FindMode)
					{
						Navigate(BxNavigationType.LastRecord);
					}
					else
					{
						// Mirrors the move-first case, fetching the last record directly with a
						// null key.
						myCurrentDataRow = NavigateRecord(null, BxNavigationType.LastRecord, out BxNavigationResultType resultType);
						if (myCurrentDataRow != null)
						{
							LoadDataForDataRow(myCurrentDataRow);
							if (FormMode != BxFormMode.ViewMode)
								this.FormMode = BxFormMode.OKMode;
						}
					}

					RedrawScreen();
				}
				// As in the other move handlers, bubbling is stopped once this class has
				// handled the move.
				bubbleEvent.Value = false;
			}

			UnFreeze();
		}

		#endregion
	}
}
