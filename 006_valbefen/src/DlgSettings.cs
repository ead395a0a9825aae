/*
 * Runs a two-page password change dialog and parses a row layout used elsewhere. CPopupUserEdit is
 * the controller: start clears both pages, shows CTastatur and page 1, and wires its own methods
 * as the page callbacks. Moving between pages or pressing Ok copies the visible field values into
 * the controller's cached strings. checkData runs on those cached strings before sendNewPassword
 * is called on CHomeServer. onResponseFromHS then closes the dialog on success or shows an error
 * whose confirmation reopens page 1. Both page classes must have run before start, because their
 * value properties read the field objects that run creates.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using hs_client_framework;

namespace valbefen{
	/// <summary>
	/// Controller for the two popup pages; it owns the cached password strings and decides which
	/// page is shown.
	/// </summary>
	public class CPopupUserEdit{
		static private CPopupUserEdit myItem;
		/// <summary>
		/// Cached copies of the page fields, refreshed only when a page is left or confirmed;
		/// checkData and sendNewPassword read these, not the live fields.
		/// </summary>
		private string oldPassword;
		private string newPassword1;
		private string newPassword2;
		private string newAdminPassword1;
		private string newAdminPassword2;

		/// <summary>
		/// Created on first access; every caller shares this one instance and its cached passwords.
		/// </summary>
		static public CPopupUserEdit _item{
			get {
				if(myItem == null) {
					myItem = new CPopupUserEdit();
				}
				return myItem;
			}
		}
		public void start() {
			// reset password values
			oldPassword = "";
			newPassword1 = "";
			newPassword2 = "";
			newAdminPassword1 = "";
			newAdminPassword2 = "";
			// Writing the empty strings into the page fields clears text left over from an earlier
			// attempt.
			CPopupUserEdit1._item._oldPassword = oldPassword;
			CPopupUserEdit1._item._newPassword1 = newPassword1;
			CPopupUserEdit1._item._newPassword2 = newPassword2;
			CPopupUserEdit2._item._newAdminPassword1 = newAdminPassword1;
			CPopupUserEdit2._item._newAdminPassword2 = newAdminPassword2;

			// Needed because a successful send blocks input and onResponseFromHS hides the pages
			// without unblocking them, so the next start would otherwise open disabled pages.
			CPopupUserEdit1._item.unblockInput();
			CPopupUserEdit2._item.unblockInput();
			// show page 1
			CTastatur._item.show();
			// Callbacks are set again here because clear on a page sets them to null.
			CPopupUserEdit1._item._onOk = firstPageOk;
			CPopupUserEdit1._item._onAbort = abort;
			CPopupUserEdit1._item._onDown = firstPageDown;
			CPopupUserEdit1._item.show();
		}
		/// <summary>
		/// Wipes only the cached strings; the page fields keep their text until the next start
		/// overwrites them.
		/// </summary>
		public void abort() {
			// reset password values
			oldPassword = "";
			newPassword1 = "";
			newPassword2 = "";
			newAdminPassword1 = "";
			newAdminPassword2 = "";

			CPopupUserEdit1._item.hide();
			CPopupUserEdit2._item.hide();
			CTastatur._item.hide();
			CAlphaPopupError._item.hide();
		}
		/// <summary>
		/// Prüfen ob daten plausibel sind
		/// liefert true wenn passt
		/// </summary>
		public bool checkData() {
			// Checks run in a fixed order and stop at the first failure, which shows exactly one
			// error popup and returns false. Example: old "a", new "b"/"b" and a non-admin user
			// returns true; the same input for an admin with an empty admin password shows
			// #NoNewAdminPassword and returns false.
			if(oldPassword != null && oldPassword.Length > 0) {
				if(newPassword1 != null && newPassword1.Length > 0) {
					if(newPassword1 == newPassword2) {
						// Admin users must also supply a matching pair from page 2; other users
						// skip that check.
						if(CHomeServer._item._isAdminUser) {
							if(newAdminPassword1 != null && newAdminPassword1.Length > 0) {
								if(newAdminPassword1 == newAdminPassword2) {
									return true;
								} else {
									CAlphaPopupError._item.show("#NewAdminPasswordDiffTitle", "#NewAdminPasswordDiffBody", onErrorConfirm);
								}
							} else {
								CAlphaPopupError._item.show("#NoNewAdminPasswordTitle", "#NoNewAdminPasswordBody", onErrorConfirm);
							}
						} else {
							return true;
						}
					} else {
						CAlphaPopupError._item.show("#NewPasswordDiffTitle", "#NewPasswordDiffBody", onErrorConfirm);
					}
				} else {
					CAlphaPopupError._item.show("#NoNewPasswordTitle", "#NoNewPasswordBody", onErrorConfirm);
				}
			} else {
				CAlphaPopupError._item.show("#NoOldPasswordTitle", "#NoOldPasswordBody", onErrorConfirm);
			}
			return false;
		}
		/// <summary>
		/// Only closes the error; the page stays shown and unblocked so the user can correct the
		/// input.
		/// </summary>
		private void onErrorConfirm() {
			CAlphaPopupError._item.hide();
			// nothing to do
		}

		/// <summary>
		/// Page 1 values are captured before hiding so they survive while page 2 is edited; page 2
		/// fields are not reloaded from the cache.
		/// </summary>
		public void firstPageDown() {
			oldPassword = CPopupUserEdit1._item._oldPassword;
			newPassword1 = CPopupUserEdit1._item._newPassword1;
			newPassword2 = CPopupUserEdit1._item._newPassword2;

			CPopupUserEdit1._item.hide();
			CPopupUserEdit2._item._onOk = secondPageOk;
			CPopupUserEdit2._item._onAbort = abort;
			CPopupUserEdit2._item._onUp = secondPageUp;
			CPopupUserEdit2._item.show();
		}
		/// <summary>
		/// Captures the admin values before page 1 is shown, so an Ok on page 1 can use them.
		/// </summary>
		public void secondPageUp() {
			newAdminPassword1 = CPopupUserEdit2._item._newAdminPassword1;
			newAdminPassword2 = CPopupUserEdit2._item._newAdminPassword2;

			CPopupUserEdit2._item.hide();
			CPopupUserEdit1._item._onOk = firstPageOk;
			CPopupUserEdit1._item._onAbort = abort;
			CPopupUserEdit1._item._onDown = firstPageDown;
			CPopupUserEdit1._item.show();
		}
		/// <summary>
		/// Only page 1 is re-read here. The admin values are whatever was last captured from page
		/// 2, which is empty after start unless page 2 was left with Up. So an admin who never
		/// leaves page 1 gets the #NoNewAdminPassword error.
		/// </summary>
		public void firstPageOk() {
			oldPassword = CPopupUserEdit1._item._oldPassword;
			newPassword1 = CPopupUserEdit1._item._newPassword1;
			newPassword2 = CPopupUserEdit1._item._newPassword2;
			if(checkData() == true) {
				CPopupUserEdit1._item.blockInput();
				// Only the first entry of each new pair is sent; the second entries serve only the
				// comparison in checkData.
				CHomeServer._item.sendNewPassword(newPassword1, newAdminPassword1, oldPassword);
			}
		}
		/// <summary>
		/// Page 1 values used here are those captured by firstPageDown when page 2 was opened.
		/// </summary>
		public void secondPageOk() {
			newAdminPassword1 = CPopupUserEdit2._item._newAdminPassword1;
			newAdminPassword2 = CPopupUserEdit2._item._newAdminPassword2;
			if(checkData() == true) {
				CPopupUserEdit2._item.blockInput();
				CHomeServer._item.sendNewPassword(newPassword1, newAdminPassword1, oldPassword);
			}
		}
		private void startTimeout() {
		}
		/// <summary>
		/// Both pages close either way. On success, input stays blocked until the next start
		/// unblocks it.
		/// </summary>
		public void onResponseFromHS(bool _ok) {
			CPopupUserEdit1._item.hide();
			CPopupUserEdit2._item.hide();
			if(_ok == true) {   // hide tastatur
				CTastatur._item.hide();
			} else {    // HS liefert false, fehlermeldung zeigen
				CAlphaPopupError._item.show("#ChangePasswordErrorTitle", "#ChangePasswordErrorBody", onHsErrorConfirm);
			}
		}
		/// <summary>
		/// Re-enables both pages and reopens page 1 with the typed values still in place and its
		/// callbacks wired again.
		/// </summary>
		public void onHsErrorConfirm() {
			CAlphaPopupError._item.hide();
			// popup wieder aktivieren
			CPopupUserEdit1._item.unblockInput();
			CPopupUserEdit2._item.unblockInput();
			CPopupUserEdit1._item._onOk = firstPageOk;
			CPopupUserEdit1._item._onAbort = abort;
			CPopupUserEdit1._item._onDown = firstPageDown;
			CPopupUserEdit1._item.show();
		}
	}

	/// <summary>
	/// First page, with old password and new password twice; Ok, Esc and Down are forwarded to the
	/// callbacks the controller sets.
	/// </summary>
	public class CPopupUserEdit1 : CAlphaPopupBase {
		static private CPopupUserEdit1 myItem;

		private string myHeaderTitle;
		private string myHeaderHint;
		private CAlphaPopupHeader myHeader;
		private string fieldPasswordOldCaption;
		private CAlphaPopupField fieldPasswordOld;
		private string fieldPassword1Caption;
		private CAlphaPopupField fieldPassword1;
		private string fieldPassword2Caption;
		private CAlphaPopupField fieldPassword2;
		private CPopupClickArea clickOk;
		private CPopupClickArea clickEsc;
		private CPopupClickArea clickUp;
		private CPopupClickArea clickDown;

		/// <summary>
		/// Parameterless delegate types; the controller assigns its methods to them through the
		/// setters below.
		/// </summary>
		public delegate void dlgOnOk();
		public delegate void dlgOnAbort();
		public delegate void dlgOnDown();
		private dlgOnOk myOnOk;
		private dlgOnAbort myOnAbort;
		private dlgOnDown myOnDown;

		static public CPopupUserEdit1 _item {
			get {
				if(myItem == null) {
					myItem = new CPopupUserEdit1();
				}
				return myItem;
			}
		}

		internal dlgOnOk _onOk {
			set { myOnOk = value; }
		}
		internal dlgOnAbort _onAbort {
			set { myOnAbort = value; }
		}
		internal dlgOnDown _onDown {
			set { myOnDown = value; }
		}

		/// <summary>
		/// Hides the base method with new, so a call through a CAlphaPopupBase reference does not
		/// reach it. It reads child elements until the end tag matching the current element and
		/// ignores unknown names. Captions are only stored here and applied in run, so this must
		/// come first; a missing attribute leaves the caption null, and any exception is logged,
		/// not rethrown.
		/// </summary>
		public new void onDesignData(XmlReader _xml) {
			try {
				if(_xml.IsEmptyElement == false) {
					string _endelement = _xml.Name;
					while(_xml.Read()) {
						if((_xml.NodeType == XmlNodeType.EndElement)
								&& (_xml.Name == _endelement)) {
							break;
						}
						if(_xml.NodeType == XmlNodeType.Element) {
							switch(_xml.Name) {
								case "header":
									myHeaderTitle = _xml.GetAttribute("text_title");
									myHeaderHint = _xml.GetAttribute("text_hint");
									break;
								case "input_password_old":
									fieldPasswordOldCaption = _xml.GetAttribute("caption");
									break;
								case "input_password_1":
									fieldPassword1Caption = _xml.GetAttribute("caption");
									break;
								case "input_password_2":
									fieldPassword2Caption = _xml.GetAttribute("caption");
									break;
							}
						}
					}
				}
			} catch(Exception e) {
				CLog.logError(e.ToString());
			}
		}
		/// <summary>
		/// base.run is called before the header, fields and click areas are built on this popup.
		/// Exceptions are logged, which can leave later parts null.
		/// </summary>
		public new void run(Canvas _displayCanvas) {
			try {
				base.run(_displayCanvas);

				myHeader = new CAlphaPopupHeader(_defaultHeaderData);
				myHeader.run(this);
				myHeader._title = myHeaderTitle;
				myHeader._hint = myHeaderHint;
				// The three input fields take the first three default field slots in order.
				fieldPasswordOld = myInputList.createInputField(_defaultInputField1);
				fieldPasswordOld._caption = fieldPasswordOldCaption;
				fieldPasswordOld._isPassword = true;
				fieldPassword1 = myInputList.createInputField(_defaultInputField2);
				fieldPassword1._caption = fieldPassword1Caption;
				fieldPassword1._isPassword = true;
				fieldPassword2 = myInputList.createInputField(_defaultInputField3);
				fieldPassword2._caption = fieldPassword2Caption;
				fieldPassword2._isPassword = true;
				// The final integer of each click area matches the _key values in onKeyDown: 1 Ok,
				// 2 Esc, 3 Up, 4 Down.
				clickOk = CPopupClickArea.create(this, _defaultClickOkData, this, 1);
				clickEsc = CPopupClickArea.create(this, _defaultClickEscData, this, 2);
				clickUp = CPopupClickArea.create(this, _defaultClickUpData, this, 3);
				// Up gets the same _secState that blockInput uses for blocked buttons; this page
				// has no Up handler.
				clickUp._secState = true;
				clickDown = CPopupClickArea.create(this, _defaultClickDownData, this, 4);
				// For non-admin users Down is set here once. blockInput and unblockInput only
				// touch it for admins, so it keeps this state.
				if(!CHomeServer._item._isAdminUser) {
					if(clickDown != null) {
						clickDown._secState = true;
					}
				}
			} catch(Exception _e) {
				CLog.logError(_e.ToString());
			}
		}
		/// <summary>
		/// These properties dereference the field objects, so they throw NullReferenceException
		/// before run or after clear.
		/// </summary>
		internal string _oldPassword {
			get { return fieldPasswordOld._value; }
			set { fieldPasswordOld._value = value; }
		}
		internal string _newPassword1 {
			get { return fieldPassword1._value; }
			set { fieldPassword1._value = value; }
		}
		internal string _newPassword2 {
			get { return fieldPassword2._value; }
			set { fieldPassword2._value = value; }
		}
		/// <summary>
		/// Clears the base first, then each part, and nulls every reference; run must be called
		/// again before the page or its value properties are used.
		/// </summary>
		public new void clear() {
			try {
				base.clear();
				if(myHeader != null) {
					myHeader.clear();
					myHeader = null;
				}
				if(fieldPasswordOld != null) {
					fieldPasswordOld.clear();
					fieldPasswordOld = null;
				}
				if(fieldPassword1 != null) {
					fieldPassword1.clear();
					fieldPassword1 = null;
				}
				if(fieldPassword2 != null) {
					fieldPassword2.clear();
					fieldPassword2 = null;
				}
				if(clickOk != null) {
					clickOk.clear();
					clickOk = null;
				}
				if(clickEsc != null) {
					clickEsc.clear();
					clickEsc = null;
				}
				if(clickUp != null) {
					clickUp.clear();
					clickUp = null;
				}
				if(clickDown != null) {
					clickDown.clear();
					clickDown = null;
				}
				// Dropping the callbacks stops a cleared page from calling into the controller.
				myOnAbort = null;
				myOnOk = null;
				myOnDown = null;
			} catch(Exception _e) {
				CLog.logError(_e.ToString());
			}
		}
		/// <summary>
		/// The null checks make key presses before the callbacks are wired do nothing.
		/// </summary>
		private void doOk() {
			if(myOnOk != null) {
				myOnOk();
			}
		}
		private void doAbort() {
			if(myOnAbort != null) {
				myOnAbort();
			}
		}
		private void doDown() {
			if(myOnDown != null) {
				myOnDown();
			}
		}
		/// <summary>
		/// Called once a send has started; it disables the fields and sets the same _secState on Ok
		/// and Esc.
		/// </summary>
		public void blockInput() {
			if(fieldPasswordOld != null) {
				fieldPasswordOld._isDisabled = true;
			}
			if(fieldPassword1 != null) {
				fieldPassword1._isDisabled = true;
			}
			if(fieldPassword2 != null) {
				fieldPassword2._isDisabled = true;
			}
			if(clickOk != null) {
				clickOk._secState = true;
			}
			if(clickEsc != null) {
				clickEsc._secState = true;
			}
			if(CHomeServer._item._isAdminUser) {
				if(clickDown != null) {
					clickDown._secState = true;
				}
			}
		}
		public void unblockInput() {
			if(fieldPasswordOld != null) {
				fieldPasswordOld._isDisabled = false;
			}
			if(fieldPassword1 != null) {
				fieldPassword1._isDisabled = false;
			}
			if(fieldPassword2 != null) {
				fieldPassword2._isDisabled = false;
			}
			if(clickEsc != null) {
				clickEsc._secState = false;
			}
			if(clickOk != null) {
				clickOk._secState = false;
			}
			if(CHomeServer._item._isAdminUser) {
				if(clickDown != null) {
					clickDown._secState = false;
				}
			}
		}
		/// <summary>
		/// Only primary key events act; key 3 is ignored on this page.
		/// </summary>
		public override void onKeyDown(int _key, bool _isPrimary) {
			if(_isPrimary == true) {
				if(_key == 1) {
					doOk();
				} else if(_key == 2) {
					doAbort();
				} else if(_key == 4) {
					doDown();
				}
			}
		}
	}

	/// <summary>
	/// Second page, with the new admin password twice; Ok, Esc and Up are forwarded to the
	/// controller.
	/// </summary>
	public class CPopupUserEdit2 : CAlphaPopupBase {
		static private CPopupUserEdit2 myItem;

		private string myHeaderTitle;
		private string myHeaderHint;
		private CAlphaPopupHeader myHeader;
		private string fieldAdminPassword1Caption;
		private CAlphaPopupField fieldAdminPassword1;
		private string fieldAdminPassword2Caption;
		private CAlphaPopupField fieldAdminPassword2;
		private CPopupClickArea clickOk;
		private CPopupClickArea clickEsc;
		private CPopupClickArea clickUp;
		private CPopupClickArea clickDown;

		public delegate void dlgOnOk();
		public delegate void dlgOnAbort();
		public delegate void dlgOnUp();
		private dlgOnOk myOnOk;
		private dlgOnAbort myOnAbort;
		private dlgOnUp myOnUp;

		static public CPopupUserEdit2 _item {
			get {
				if(myItem == null) {
					myItem = new CPopupUserEdit2();
				}
				return myItem;
			}
		}

		/// <summary>
		/// Like page 1, these throw NullReferenceException when the fields have not been created by
		/// run.
		/// </summary>
		internal string _newAdminPassword1 {
			get { return fieldAdminPassword1._value; }
			set { fieldAdminPassword1._value = value; }
		}
		internal string _newAdminPassword2 {
			get { return fieldAdminPassword2._value; }
			set { fieldAdminPassword2._value = value; }
		}

		internal dlgOnOk _onOk {
			set { myOnOk = value; }
		}
		internal dlgOnAbort _onAbort {
			set { myOnAbort = value; }
		}
		internal dlgOnUp _onUp {
			set { myOnUp = value; }
		}

		/// <summary>
		/// Same parsing loop as page 1, keeping the header texts and the two admin captions for
		/// run.
		/// </summary>
		public new void onDesignData(XmlReader _xml) {
			try {
				if(_xml.IsEmptyElement == false) {
					string _endelement = _xml.Name;
					while(_xml.Read()) {
						if((_xml.NodeType == XmlNodeType.EndElement)
								&& (_xml.Name == _endelement)) {
							break;
						}
						if(_xml.NodeType == XmlNodeType.Element) {
							switch(_xml.Name) {
								case "header":
									myHeaderTitle = _xml.GetAttribute("text_title");
									myHeaderHint = _xml.GetAttribute("text_hint");
									break;
								case "input_admin_password_1":
									fieldAdminPassword1Caption = _xml.GetAttribute("caption");
									break;
								case "input_admin_password_2":
									fieldAdminPassword2Caption = _xml.GetAttribute("caption");
									break;
							}
						}
					}
				}
			} catch(Exception _e) {
				CLog.logError(_e.ToString());
			}
		}
		public new void run(Canvas _displayCanvas) {
			try {
				base.run(_displayCanvas);

				myHeader = new CAlphaPopupHeader(_defaultHeaderData);
				myHeader.run(this);
				myHeader._title = myHeaderTitle;
				myHeader._hint = myHeaderHint;
				fieldAdminPassword1 = myInputList.createInputField(_defaultInputField1);
				fieldAdminPassword1._caption = fieldAdminPassword1Caption;
				fieldAdminPassword1._isPassword = true;
				fieldAdminPassword2 = myInputList.createInputField(_defaultInputField2);
				fieldAdminPassword2._caption = fieldAdminPassword2Caption;
				fieldAdminPassword2._isPassword = true;
				clickOk = CPopupClickArea.create(this, _defaultClickOkData, this, 1);
				clickEsc = CPopupClickArea.create(this, _defaultClickEscData, this, 2);
				// Down is given _secState right after creation, and this page has no Down handler.
				clickUp = CPopupClickArea.create(this, _defaultClickUpData, this, 3);
				clickDown = CPopupClickArea.create(this, _defaultClickDownData, this, 4);
				clickDown._secState = true;
			} catch(Exception _e) {
				CLog.logError(_e.ToString());
			}
		}
		public new void clear() {
			try {
				base.clear();
				if(myHeader != null) {
					myHeader.clear();
					myHeader = null;
				}
				if(fieldAdminPassword1 != null) {
					fieldAdminPassword1.clear();
					fieldAdminPassword1 = null;
				}
				if(fieldAdminPassword2 != null) {
					fieldAdminPassword2.clear();
					fieldAdminPassword2 = null;
				}
				if(clickOk != null) {
					clickOk.clear();
					clickOk = null;
				}
				if(clickEsc != null) {
					clickEsc.clear();
					clickEsc = null;
				}
				if(clickUp != null) {
					clickUp.clear();
					clickUp = null;
				}
				if(clickDown != null) {
					clickDown.clear();
					clickDown = null;
				}
				myOnAbort = null;
				myOnOk = null;
				myOnUp = null;
			} catch(Exception _e) {
				CLog.logError(_e.ToString());
			}
		}
		private void doOk() {
			if(myOnOk != null) {
				myOnOk();
			}
		}
		private void doAbort() {
			if(myOnAbort != null) {
				myOnAbort();
			}
		}
		private void doUp() {
			if(myOnUp != null) {
				myOnUp();
			}
		}
		/// <summary>
		/// Also sets Up, so page 1 cannot be reopened while the send is pending.
		/// </summary>
		public void blockInput() {
			if(fieldAdminPassword1 != null) {
				fieldAdminPassword1._isDisabled = true;
			}
			if(fieldAdminPassword2 != null) {
				fieldAdminPassword2._isDisabled = true;
			}
			if(clickOk != null) {
				clickOk._secState = true;
			}
			if(clickEsc != null) {
				clickEsc._secState = true;
			}
			if(clickUp != null) {
				clickUp._secState = true;
			}
		}
		public void unblockInput() {
			if(fieldAdminPassword1 != null) {
				fieldAdminPassword1._isDisabled = false;
			}
			if(fieldAdminPassword2 != null) {
				fieldAdminPassword2._isDisabled = false;
			}
			if(clickOk != null) {
				clickOk._secState = false;
			}
			if(clickEsc != null) {
				clickEsc._secState = false;
			}
			if(clickUp != null) {
				clickUp._secState = false;
			}
		}
		/// <summary>
		/// Only primary key events act; key 4 is ignored on this page.
		/// </summary>
		public override void onKeyDown(int _key, bool _isPrimary) {
			if(_isPrimary == true) {
				if(_key == 1) {
					doOk();
				} else if(_key == 2) {
					doAbort();
				} else if(_key == 3) {
					doUp();
				}
			}
		}
	}
	//--=============================== Sub Classes


	public class CRoomRowData {
		/// <summary>
		/// Position, size, offset and count of a row, read from design XML attributes.
		/// </summary>
		public int myLeft;
		public int myTop;
		public int myWidth;
		public int myHeight;
		public int myOffset;
		public int myCount;
		/// <summary>
		/// Both text colors default to white and are replaced only when the txt element supplies
		/// them.
		/// </summary>
		public System.Windows.Media.Color txtColorActive = System.Windows.Media.Color.FromRgb(255, 255, 255);
		public System.Windows.Media.Color txtColorInactive = System.Windows.Media.Color.FromRgb(255, 255, 255);
		public string myIconDownName = "";
		public CTextData txtData;

		/// <summary>
		/// Int32.Parse throws on a missing or non-numeric attribute, and nothing here catches it,
		/// so the caller gets the exception.
		/// </summary>
		public void onDesignData(XmlReader _xml) {
			myTop = Int32.Parse(_xml.GetAttribute("top"));
			myLeft = Int32.Parse(_xml.GetAttribute("left"));
			myWidth = Int32.Parse(_xml.GetAttribute("width"));
			myHeight = Int32.Parse(_xml.GetAttribute("height"));
			myOffset = Int32.Parse(_xml.GetAttribute("offset"));
			myCount = Int32.Parse(_xml.GetAttribute("count"));
			// GetAttribute returns null when ico_down is absent, which replaces the empty default.
			myIconDownName = _xml.GetAttribute("ico_down");
			if(_xml.IsEmptyElement == false) {
				// The loop ends at an end tag named "row", so the reader must start on a row
				// element.
				while(_xml.Read()) {
					if((_xml.NodeType == XmlNodeType.EndElement)
							&& (_xml.Name == "row")) {
						break;
					}
					if(_xml.NodeType == XmlNodeType.Element) {
						string _val;
						switch(_xml.Name) {
							case "txt":
								_val = _xml.GetAttribute("color");
								if(_val != null) {
									txtColorActive = CTools.String2Color(_val);
								}
								_val = _xml.GetAttribute("color_inactive");
								if(_val != null) {
									txtColorInactive = CTools.String2Color(_val);
								}
								// CTextData reads its settings from the reader while it is
								// positioned on the txt element.
								txtData = new CTextData(_xml);
								break;
						}
					}
				}
			}
		}
	}

}
