using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace Fenrobex.CutLog.Localization {
	/**
	 * Translator component is used to translate the GUI to different languages
	 * 
	 * 
	 */
	[ProvideProperty("ResourceTextID", typeof(Control))]
	[ToolboxItemFilter("System.Windows.Forms")]
	public class Translator : Component, IExtenderProvider {
		private Dictionary<Control, int> locId;
		private StringTranslation rs;
		private System.ComponentModel.Container components;

        /**
         * Constructors
         */
        public Translator(IContainer container) {
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			// Adding to the container lets the form dispose this component along with its other
			// components.
			InitializeComponent();

			locId = new Dictionary<Control, int>();
			rs = StringTranslation.GetInstance();
		}

		public Translator() {
			///
			/// This call is required by the Windows.Forms Designer.
			///
			InitializeComponent();
			locId = new Dictionary<Control, int>();

			if (Process.GetCurrentProcess().ProcessName.Equals("devenv"))
				return;

			rs = StringTranslation.GetInstance();
		}

		/** 
		 * Generated code
		 */
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// This is what the visible designer uses
        /// </summary>
        /// <param name="ctl"></param>
        /// <returns></returns>
		[
		DefaultValue((string) null),
		Description("Resource Text ID (string)")
		]
		public virtual string GetResourceTextID(Control ctl) {
			if (locId.ContainsKey(ctl)) {
				// Padded to four digits: 7 gives "0007", while 12345 stays "12345".
				return String.Format("{0:0000}", locId[ctl]);
			}
			return null;
		}

        /// <summary>
        /// This sets the given id to given Control 
        /// </summary>
        /// <param name="ctl"></param>
        /// <param name="resID"></param>
		public virtual void SetResourceTextID(Control ctl, string resID) {
			if (resID != null && resID.Length > 0) {

				int id = 0;
				// Non-numeric input leaves id at 0, so the control gets id 0.
				int.TryParse(resID, out id);

				locId[ctl] = id;

			}
			else {
				// A null or empty id removes the control from translation.
				locId.Remove(ctl);
			}
		}

        /**
         * Determines which controls can extend the component and so 
         * use the designer proprety window to change the language string
         * that is used in that given control
         */
		public virtual bool CanExtend(object target){
			if (target is Control ||
                target is TabPage ||
                target is ToolStripButton ||
                target is ToolStripMenuItem)
				return true;
			return false;
		}	

        ///// <summary>
        ///// Windows.Forms Designer support
        ///// Do not modify the contents of this with the code editor
        ///// </summary>
        private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Translate all the control text
		/// </summary>
		public void TranslateAll([System.Runtime.CompilerServices.CallerMemberName] string memberName = "",
			[System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
			[System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
		{
            // in designer mode simply return 
            if (Assembly.GetEntryAssembly() == null)
				return;

			// Iterates over a copy of the keys, so the dictionary is not enumerated while controls
			// are being updated.
			locId.Keys.ToList().ForEach(a => {
				doResourceTranslate(a);
			});
		}

		private void doResourceTranslate(Control ctl) {
			string text = null;
			int resID;
			if (locId.TryGetValue(ctl, out resID)) {
				text = rs[resID];
                // When no text is found, the control keeps its current text.
                if (text != null) {

					// allows extra "prefix / suffix" texts usable 
					// in schemas etc
					if (ctl.Tag is String) {
						String tag = ((String)ctl.Tag);
						// A Tag starting with "@" leaves the translated text unchanged.
						if (!tag.StartsWith("@")) {
							// Every "$" is removed and each "@" becomes the text, so a Tag of
							// "$(@)" with the text "Length" gives "(Length)".
							if (tag.StartsWith("$")) // "$@" means no space in between

								text = tag.Replace("$", "").Replace("@", text);
							else
								// sort of "manual" feature that can be used in schemas etc. 
								text = String.Format("{0} {1}", text, ctl.Tag);
						}
					}

					ctl.Text = text;
				}
			}
		}

        /**
         * Indexer implementation
         */
        public String this[string stringID]
		{
			get
			{
				return rs[stringID];
			}
		}

        /**
        * Indexer implementation
        */
        public String this[int stringID]
        {
            get
            {
                return rs[stringID];
            }
        }


        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
