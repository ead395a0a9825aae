/*
 * Builds lookup tables that map internal ids to external ids from pipe-separated list files, and
 * works out a usergroup bitmask for each KO, scene, sequence and timer in use. getKOs loads the KO
 * table, resets the four mask tables, walks the floor tree through calcFloor, then adds masks from
 * function devices, the two header KOs, plugin instances, menus and touch buttons. Masks from
 * different users of the same id are OR-ed together, so an id ends up visible to every group that
 * reaches it. The other translate methods each fill their own static table on their own.
 */
using System;
using System.Collections.Generic;
using Quadconverter.Datatypes;

namespace Quadconverter {
	/// <summary>
	/// PLA class for converting internal ids to external ids
	/// </summary>
	class CConvert {
		/// <summary>
		/// internal constants for device access
		/// </summary>
		public static Dictionary<Int64, UInt64> KOsToUsergroups;
		/// <summary>
		/// internal constants for device access
		/// </summary>
		public static Dictionary<Int64, UInt64> ScenesToUsergroups;
		/// <summary>
		/// internal constants for device access
		/// </summary>
		public static Dictionary<Int64, UInt64> SequencesToUsergroups;
		/// <summary>
		/// links internal constants to external ones of used KOs
		/// </summary>
		public static Dictionary<long, long> internalToExternalKOs;
		/// <summary>
		/// links internal constants to external ones of used archives
		/// </summary>
		public static Dictionary<long, long> internalToExternalArchives;
		/// <summary>
		/// links internal constants to archives for units 'al_spalte' and 'archive'
		/// </summary>
		public static Dictionary<long, long> internalArchivesToSpalten;
		/// <summary>
		/// links internal constants to external ones of used messages
		/// </summary>
		public static Dictionary<long, long> internalToExternalMsgs;
		/// <summary>
		/// links internal constants to external ones of used camchains
		/// </summary>
		public static Dictionary<long, long> internalToExternalCamArchs;
		/// <summary>
		/// links internal constants to external ones of scenes
		/// </summary>
		public static Dictionary<long, long> internalToExternalScenes;
		/// <summary>
		/// links internal constants to external ones of sequences
		/// </summary>
		public static Dictionary<long, long> internalToExternalSequences;

		/// <summary>
		/// Keyed by device timer_id rather than by a translated id; filled by getKOs and calcFloor.
		/// </summary>
		public static Dictionary<long, UInt64> timerToUsergroups;

		/// <summary>
		/// Each list file holds one entry per line, fields separated by '|', with the external id
		/// in field 0 and the internal id in field 1.
		/// </summary>
		public static string koList_filename = "\\transfer\\co.lst";
		public static string archList_filename = "\\transfer\\archive.lst";
		public static string msgList_filename = "\\transfer\\msg.lst";
		public static string camArchList_filename = "\\transfer\\ca.lst";
		public static string scene_filename = "\\transfer\\scene.lst";
		public static string sequence_filename = "\\transfer\\seq.lst";



		/// <summary>
		/// collects ids of used KOs and stores references to their useage devices
		/// </summary>
		/// <param name="_rootFloors">list of floors with devices</param>
		public static void getKOs(List<CFloor> _rootFloors){

			// Must come before calcFloor and the loops below, which look up every KO slot in this
			// table.
			internalToExternalKOs = translateInternalToExternalKOs();

			// Created fresh on each call so masks from an earlier run are not OR-ed into this one;
			// calcFloor writes into these tables and needs them to exist.
			timerToUsergroups = new Dictionary<long, UInt64>();
			KOsToUsergroups = new Dictionary<long, UInt64>();
			ScenesToUsergroups = new Dictionary<long, UInt64>();
			SequencesToUsergroups = new Dictionary<long, UInt64>();

			foreach(CFloor floor in _rootFloors){
				// The root floor's own mask is the starting limit, so nothing below it can gain a
				// bit the root lacks.
				calcFloor(floor,floor.usergroup);
			}

			foreach(CFunction fun in CReader.functiones){
				foreach(CFunctionDevice fdev in fun.functiondevices){
					if(fdev.device!=null){
						foreach(CSlot slot in fdev.device.tplToslotIDs.Keys){
							if (slot.type == CSlot.Slottype.st_ko_num || slot.type == CSlot.Slottype.st_ko_text){
								// A KO slot with no external id is logged as fatal and adds no
								// mask.
								if (internalToExternalKOs.ContainsKey(fdev.device.tplToslotIDs[slot])){
									Int64 id = internalToExternalKOs[fdev.device.tplToslotIDs[slot]];
									if (KOsToUsergroups.ContainsKey(id))
										KOsToUsergroups[id] |= fdev.usergrps;
										else KOsToUsergroups[id] = fdev.usergrps;
								}else{
									CLog.logError("Konnte internes KO '" 
										+ fdev.device.tplToslotIDs[slot]
										+ "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.functiondevice, fdev.id);
							
								}
							}
							// Scene and sequence masks are keyed by the internal slot id, not by
							// an external id.
							if (slot.type == CSlot.Slottype.st_scene){
								if (ScenesToUsergroups.ContainsKey(fdev.device.tplToslotIDs[slot]))
									ScenesToUsergroups[fdev.device.tplToslotIDs[slot]] |= fdev.usergrps;
									else ScenesToUsergroups[fdev.device.tplToslotIDs[slot]] = fdev.usergrps;
							}
							if (slot.type == CSlot.Slottype.st_sequence){
								if (SequencesToUsergroups.ContainsKey(fdev.device.tplToslotIDs[slot]))
									SequencesToUsergroups[fdev.device.tplToslotIDs[slot]] |= fdev.usergrps;
									else SequencesToUsergroups[fdev.device.tplToslotIDs[slot]] = fdev.usergrps;
							}
							// This check sits inside the slot loop, so a device with no slots adds
							// no timer mask; running it once per slot changes nothing because OR
							// gives the same result each time.
							if (fdev.device.has_timer){
								if (timerToUsergroups.ContainsKey(fdev.device.timer_id))
									timerToUsergroups[fdev.device.timer_id] |= fdev.usergrps;
									else timerToUsergroups[fdev.device.timer_id] = fdev.usergrps;
							}
						}
					}
				}
			}

			#region co1&&co2

			// The two header KOs get a fixed mask that overwrites any value gathered above instead
			// of OR-ing with it.
			if (internalToExternalKOs.ContainsKey(CReader.qcheader_co1)){
				Int64 id = internalToExternalKOs[CReader.qcheader_co1];
				KOsToUsergroups[id]=0x0FFFFFFFFFFFFFFF;
			}

			if (internalToExternalKOs.ContainsKey(CReader.qcheader_co2)){
				Int64 id = internalToExternalKOs[CReader.qcheader_co2];
				KOsToUsergroups[id] = 0x0FFFFFFFFFFFFFFF;
			}

			#endregion
			#region PlugInInstances

			foreach (CPluginInstance inst in CReader.pluginInstances){
				// Zero or negative coCallPlugIn means no KO is linked, and nothing is logged.
				if (inst.coCallPlugIn>0){
					if (internalToExternalKOs.ContainsKey(inst.coCallPlugIn)){
						Int64 id = internalToExternalKOs[inst.coCallPlugIn];
						if (KOsToUsergroups.ContainsKey(id)){
							KOsToUsergroups[id] |= inst.usergrps;
						}else{
							KOsToUsergroups[id] = inst.usergrps;
						}						
					}else{
						CLog.logError("Konnte internes KO '"
										+ inst.coCallPlugIn
										+ "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.pluginInstance, inst.id);
					}
				}
			}

			#endregion
			#region menu

			foreach (CMenu menu in CReader.menues) {
				// Same pattern as the plugin instances: only positive ids are looked up, and
				// misses are logged with the menu id.
				if (menu.ko>0) {
					if (internalToExternalKOs.ContainsKey(menu.ko)) {
						Int64 id = internalToExternalKOs[menu.ko];
						if (KOsToUsergroups.ContainsKey(id)) {
							KOsToUsergroups[id] |= menu.usergrps;
						} else {
							KOsToUsergroups[id] = menu.usergrps;
						}
					} else {
						CLog.logError("Konnte internes KO '"
										+ menu.ko
										+ "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.menu, menu.id);
					}
				}
			}

			#endregion
			#region myTouchButtons

			foreach(CMyTouchButtons mtbs in CReader.myTouchButtons){
				foreach(CMyTouchButton mtb in mtbs.buttons){
					if (mtb.ko > 0){
						if (internalToExternalKOs.ContainsKey(mtb.ko)){
							Int64 id = internalToExternalKOs[mtb.ko];
							if (KOsToUsergroups.ContainsKey(id)){
								// The mask comes from the whole button group, not from the single
								// button, while the log entry names the button.
								KOsToUsergroups[id] |= mtbs.usergrps;
							}
							else{
								KOsToUsergroups[id] = mtbs.usergrps;
							}
						}
						else{
							CLog.logError("Konnte internes KO '"
											+ mtb.ko
											+ "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.myTouchButtons, mtb.id);
						}
					}
				}
			}

			#endregion

			// Writes every collected KO id and its final mask to the info log.
			foreach (Int64 id in KOsToUsergroups.Keys){
				CLog.logInfo("KO id:" + id.ToString() + " usergrp:" + KOsToUsergroups[id]);
			}
		}

		/// <summary>
		/// Recursive walk. _usergroup is the AND of all ancestor floor masks, so a child floor or
		/// room can only keep bits its parents also have.
		/// </summary>
		public static void calcFloor(CFloor _f,UInt64 _usergroup){
			foreach (CFloor f in _f.childFloors){
				// Example: inherited 0b1100 and child 0b1010 pass 0b1000 down, and the next line
				// narrows the child's stored mask to 0b1000.
				calcFloor(f,_usergroup&f.usergroup);
				f.usergroup &= (_usergroup&f.usergroup);
			}
			foreach (CRoom room in _f.childRooms){
				// Each device's mask is the AND of its per-room mask, the room mask, the floor
				// mask and the inherited mask; several rooms or floors using the same id OR their
				// results together.
				foreach (CDevice dev in room.devicesToUsergroup.Keys){
					if (dev.has_timer){
						if (timerToUsergroups.ContainsKey(dev.timer_id))
							timerToUsergroups[dev.timer_id] |= (room.devicesToUsergroup[dev] & room.usergroup & _f.usergroup & _usergroup);
							else timerToUsergroups[dev.timer_id] = (room.devicesToUsergroup[dev] & room.usergroup & _f.usergroup & _usergroup);
					}
					foreach (CSlot slot in dev.tplToslotIDs.Keys){
						if (slot.type == CSlot.Slottype.st_ko_num || slot.type == CSlot.Slottype.st_ko_text){
							if (internalToExternalKOs.ContainsKey(dev.tplToslotIDs[slot])){
								Int64 id = internalToExternalKOs[dev.tplToslotIDs[slot]];
								if (KOsToUsergroups.ContainsKey(id))
									KOsToUsergroups[id] |= ( room.devicesToUsergroup[dev] & room.usergroup & _f.usergroup & _usergroup);
									else KOsToUsergroups[id] = (room.devicesToUsergroup[dev] & room.usergroup & _f.usergroup & _usergroup);
							}else{
								CLog.logError("Konnte internes KO '"
									+ dev.tplToslotIDs[slot]
									+ "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.device, dev.id);
							
							}
						}
						if (slot.type == CSlot.Slottype.st_scene){
							if (ScenesToUsergroups.ContainsKey(dev.tplToslotIDs[slot]))
								ScenesToUsergroups[dev.tplToslotIDs[slot]] |= (room.devicesToUsergroup[dev] & room.usergroup & _f.usergroup & _usergroup);
								else ScenesToUsergroups[dev.tplToslotIDs[slot]] = (room.devicesToUsergroup[dev] & room.usergroup & _f.usergroup & _usergroup);
						}
						if (slot.type == CSlot.Slottype.st_sequence){
							if (SequencesToUsergroups.ContainsKey(dev.tplToslotIDs[slot]))
								SequencesToUsergroups[dev.tplToslotIDs[slot]] |= (room.devicesToUsergroup[dev] & room.usergroup & _f.usergroup & _usergroup);
								else SequencesToUsergroups[dev.tplToslotIDs[slot]] = (room.devicesToUsergroup[dev] & room.usergroup & _f.usergroup & _usergroup);
						}
					}
				}
				// Narrows the room's stored mask only after all of its devices have been handled.
				room.usergroup &= (_f.usergroup & _usergroup);
			}
		}

		/// <summary>
		/// Returns the table instead of storing it; getKOs assigns the result to
		/// internalToExternalKOs.
		/// </summary>
		public static Dictionary<long, long> translateInternalToExternalKOs(){
			Dictionary<long, long> res = new Dictionary<long, long>();

			string[] strList;
			foreach(string line in CFileIO.readFromFile(koList_filename)){
				strList = line.Split(new char[]{'|'});
				// Lines with fewer than two fields are skipped. A field that fails to parse leaves
				// 0, so such lines map key 0 or value 0. If a key repeats, the last line wins.
				if (strList.Length>1){
					Int64 key=0;
					Int64 value = 0;
					Int64.TryParse(strList[1], out key);
					Int64.TryParse(strList[0], out value);
					res[key] = value;
				}
			}

			return res;
		}

		public static void translateInternalToExternalArchives(){
			Dictionary<long, long> res = new Dictionary<long, long>();
			// Cleared on each call together with the external-id table.
			internalArchivesToSpalten = new Dictionary<long, long>();

			string[] strList;
			foreach (string line in CFileIO.readFromFile(archList_filename)){
				strList = line.Split(new char[] { '|' });
				// Needs three fields; field 2 is stored for the same internal key in
				// internalArchivesToSpalten.
				if (strList.Length > 2){
					Int64 key = 0;
					Int64 value = 0;
					Int64 archive = 0;
					Int64.TryParse(strList[1], out key);
					Int64.TryParse(strList[0], out value);
					Int64.TryParse(strList[2], out archive);
					res[key] = value;
					internalArchivesToSpalten[key] = archive;
				}
			}

			// The new table replaces the old one only after the whole file has been read.
			internalToExternalArchives = res;
		}

		public static void translateInternalToExternalMsgs(){
			Dictionary<long, long> res = new Dictionary<long, long>();

			string[] strList;
			// Same line format and parsing rules as the KO list: field 1 is the key, field 0 is
			// the value, and lines with fewer than two fields are skipped.
			foreach (string line in CFileIO.readFromFile(msgList_filename)){
				strList = line.Split(new char[] { '|' });
				if (strList.Length > 1){
					Int64 key = 0;
					Int64 value = 0;
					Int64.TryParse(strList[1], out key);
					Int64.TryParse(strList[0], out value);
					res[key] = value;
				}
			}

			internalToExternalMsgs = res;
		}

		public static void translateInternalToExternalCamArchs(){
			Dictionary<long, long> res = new Dictionary<long, long>();

			string[] strList;
			// Same two-field parsing as the message list, read from the camArch list file.
			foreach (string line in CFileIO.readFromFile(camArchList_filename)){
				strList = line.Split(new char[] { '|' });
				if (strList.Length > 1){
					Int64 key = 0;
					Int64 value = 0;
					Int64.TryParse(strList[1], out key);
					Int64.TryParse(strList[0], out value);
					res[key] = value;
				}
			}

			internalToExternalCamArchs = res;
		}

		public static void translateInternalToExternalScenes(){
			Dictionary<long, long> res = new Dictionary<long, long>();

			string[] strList;
			// Same two-field parsing, read from the scene list file.
			foreach (string line in CFileIO.readFromFile(scene_filename)){
				strList = line.Split(new char[] { '|' });
				if (strList.Length > 1){
					Int64 key = 0;
					Int64 value = 0;
					Int64.TryParse(strList[1], out key);
					Int64.TryParse(strList[0], out value);
					res[key] = value;
				}
			}

			// ScenesToUsergroups stays keyed by internal ids; this table is the separate map from
			// those ids to external ones.
			internalToExternalScenes = res;
		}

		public static void translateInternalToExternalSequences(){
			Dictionary<long, long> res = new Dictionary<long, long>();

			string[] strList;
			foreach (string line in CFileIO.readFromFile(sequence_filename)){
				strList = line.Split(new char[] { '|' });
				if (strList.Length > 1){
					Int64 key = 0;
					Int64 value = 0;
					Int64.TryParse(strList[1], out key);
					Int64.TryParse(strList[0], out value);
					res[key] = value;
				}
			}

			// SequencesToUsergroups likewise keeps internal ids as keys; this table maps them to
			// external ids.
			internalToExternalSequences = res;
		}

		public static void getTimer(List<CFloor> _rootFloors){
			foreach(CFloor floor in _rootFloors){
			}
		}

    }
}
