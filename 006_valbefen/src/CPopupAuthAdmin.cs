/*
 * A password prompt popup built on CAlphaPopupBase, with one lazily created shared instance.
 * onDesignData reads the header title and hint and the password caption from design XML. run()
 * builds the header, the OK and escape click areas and a masked password field, and routes input
 * changes to onChangeInput. onKeyDown maps primary key 1 to doOk, which passes the entered
 * password to the _onOk callback, and primary key 2 to doAbort. clear() releases each part and
 * drops the reference to it.
 */
using System;
using System.Xml;
using System.Windows.Controls;
using hs_client_framework;

namespace valbefen
{
	public class CPopupAuthAdmin : CAlphaPopupBase
    {
    	private static CPopupAuthAdmin myItem = null;

	    private String myHeaderTitle;
		private String myHeaderHint;
	    private CAlphaPopupHeader myHeader;
    	private String fieldPasswordCaption;
		private CAlphaPopupField fieldPassword;
		private	CPopupClickArea	clickOk;
	    private	CPopupClickArea	clickEsc;

		private dlgOnOk myOnOk;
		private dlgOnAbort myOnAbort;

		public delegate void dlgOnAbort();
		public delegate void dlgOnOk(string _PW);

    	public static CPopupAuthAdmin _item { 
	    	get{ 
		    	if(myItem == null){
	    			myItem = new CPopupAuthAdmin();
	    		}
	    		return myItem;
	    	}
    }

		/// <summary>
		/// This property can only be set. When no handler is assigned, confirming does nothing.
		/// </summary>
		internal dlgOnOk _onOk {
			set {
				myOnOk = value;
			}
		}

		internal dlgOnAbort _onAbort {
			set {
				myOnAbort = value;
			}
		}

    public void onDesignData(XmlReader _xml)
    {
    	try {

    		if (!_xml.IsEmptyElement)
	   		{
	   			String endTag = _xml.Name;
   				while (_xml.Read())
	   			{
    				if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == endTag))
   					{
						break;
					}

	  				if(_xml.NodeType == XmlNodeType.Element) {
	  					switch (_xml.Name) 
						{
						case "header":
							myHeaderTitle = _xml.GetAttribute ("text_title");
							myHeaderHint = _xml.GetAttribute ("text_hint");
			  				break;
						// Only the caption is read here; the field itself is created in run().
						case "input_admin_password":
							fieldPasswordCaption = _xml.GetAttribute ("caption");
			  				break;
   						} 
					}

	   			}
   			}


   		}catch(Exception e) {
   			CLog.logError(e.ToString());
	   	}
    }

	   	public void run(Canvas _displayCanvas) {
	   		try {
	   			base.run(_displayCanvas);   

	   			myInputList._onChange = new CAlphaInputList.dlgOnChange(onChangeInput);

		   		myHeader = new CAlphaPopupHeader(_defaultHeaderData);
		   		myHeader.run(this);
		   		myHeader._title = myHeaderTitle;
		   		myHeader._hint = myHeaderHint;


		   		// The 1 and 2 given here match the keys that onKeyDown handles.
		   		clickOk = CPopupClickArea.create(this, _defaultClickOkData, this, 1);
				clickEsc = CPopupClickArea.create(this, _defaultClickEscData, this, 2);

				fieldPassword = myInputList.createInputField(_defaultInputField1);
		   		fieldPassword._caption = fieldPasswordCaption;
		   		fieldPassword._isPassword = true;
		   	}catch(Exception e) {
	   			CLog.logError(e.ToString());
		   	}
		}

		public void clearValues() {
			// Empties the entered password while keeping the field.
			fieldPassword._value = "";
		}

	   	public void clear() {
	   		try {
	   			base.clear();
				if(myHeader != null) {
		    		myHeader.clear();
		    		myHeader = null;
		    	}
	    		if(fieldPassword != null) {
		    		fieldPassword.clear();
		    		fieldPassword = null;
		    	}
	    		if(clickOk != null) {
		    		clickOk.clear();
		    		clickOk = null;
		    	}
	    		if(clickEsc != null) {
		    		clickEsc.clear();
		    		clickEsc = null;
		    	}
	    	}catch(Exception e) {
	   			CLog.logError(e.ToString());
	    	}
		}


		public void onChangeInput() {
			if(clickOk != null) {
				// _secState is true while the field is empty and false once any character is
				// entered; for example "" gives true and "a" gives false.
				clickOk._secState = (fieldPassword._value.Length > 0)? false: true;
			}
		}

		void doOk() {
		if(myOnOk != null) {
				myOnOk(fieldPassword._value);
			}
		}

		void doAbort() {
		if(myOnAbort != null) {
				myOnAbort();
			}
		}

		public override void onKeyDown(int _key, bool _isPrimary) {
			if(_isPrimary) {
				// Presses that are not primary are ignored. The return keeps key 1 from also
				// reaching the key 2 check.
				if(_key==1) {
					doOk();
	    			return;
	    		}
				if(_key==2) {
					doAbort();
	    		}
			}
		}
	}
}
