/*
 * Pairs a meta object with a flag recording whether it was found.
 */
using System;
using System.Windows.Forms;

namespace de.welvavia.config_net {
	internal class CHsProjectRefreshItem {
		public de.welvavia.config_net.data.CMetaObject Object;
		public bool Found;
	}
}
