using System;
using System.Collections.Generic;

namespace Quadconverter
{
    /// <summary>
    /// Holds only static members, so the floor tree found by validate stays in rootFloors until the
    /// next call.
    /// </summary>
    class CValidator
    {
        /// <summary>
        /// Floors left as tree roots by the last validate call: those whose pidNo is 0 and whose
        /// parent lookup found no floor. It is replaced by a new empty list at the start of every
        /// call.
        /// </summary>
        public static List<Quadconverter.Datatypes.CFloor> rootFloors;

        /// <summary>
        /// Returns true only if no check that sets valid to false fails. It also changes its
        /// inputs: floors gain childFloors, isChild and childRooms, rooms gain device dictionaries,
        /// and menus, function devices and URLs are filled in. childFloors and childRooms are
        /// appended to and never cleared, so a second call on the same objects adds the children
        /// again.
        /// </summary>
        public static bool validate(List<Quadconverter.Datatypes.CDevice> _devices, List<Quadconverter.Datatypes.CFloor> _floors, List<Quadconverter.Datatypes.CRoom> _rooms, List<Quadconverter.Datatypes.CTemplate> _templates, List<Quadconverter.Datatypes.CUser> _users)
        {
            // Reset before the floor pass so that roots from an earlier call are not kept.
            rootFloors = new List<Quadconverter.Datatypes.CFloor>();
            bool valid = true;
            
            // validate designs
            CLog.logInfo("START validate designs");
            // At least one of the four design flags on CReader must be set; with none set, the run
            // fails but the remaining sections are still checked.
            if (!CReader.useDesign1 && !CReader.useDesign2 && !CReader.useDesign3 && !CReader.useDesign4)
            {
                CLog.logError("Keine Designs ausgewählt.", CLog.Errortype.fatal, "kfnodesign", CLog.Itemtype.none, 0);
                valid = false;
            }

            //validate users
            CLog.logInfo("START validate users");
            // A null or empty user list is logged as a warning yet still makes the result false;
            // the same holds for templates, floors, rooms, devices and menus below.
            if (_users != null && _users.Count > 0)
            {
                foreach (Quadconverter.Datatypes.CUser user in _users)
                {
                    // Accepted groups are 1 to 60, matching the 60 bit positions (bit j-1 for
                    // group j) that the plugin, MyTouch and browser checks read from usergrps
                    // masks.
                    if (user.usergrp <= 0 || user.usergrp > 60)
                    {
                        CLog.logError("Benutzergruppe '" + user.usergrp + "' liegt außerhalb des Gültigkeitsbereichs bei Benutzer '" + user.ToString() + "'.", CLog.Errortype.fatal, "kfusergoor",CLog.Itemtype.user,user.id);
                        valid = false;
                    }
                }
            }
            else
            {
                CLog.logError("Keine Benutzer vorhanden.", CLog.Errortype.warning, "kwnousers", CLog.Itemtype.none, 0);
                valid = false;
            }
      
            //validate templates
            CLog.logInfo("START validate templates");
            if (_templates != null && _templates.Count > 0)
            {
                foreach (Quadconverter.Datatypes.CTemplate tmp in _templates)
                {
                    // Each template must list every design in CReader.designs that is in use; a
                    // missing one is a warning and leaves the result unchanged.
                    foreach (String design in CReader.designs)
                    {
                        // A design is skipped only when it equals one of the four configured names
                        // whose use flag is off. For example, with useDesign2 false, the design
                        // named nameDesign2 is skipped, while a design matching none of the four
                        // names is always checked.
                        if ((design != CReader.nameDesign1 || CReader.useDesign1) && (design != CReader.nameDesign2 || CReader.useDesign2) && (design != CReader.nameDesign3 || CReader.useDesign3) && (design != CReader.nameDesign4 || CReader.useDesign4))
                        {
                            if (!tmp.designs.Contains(design))
                            {
                                CLog.logError("Design '" + design + "' wurde in Template '" + tmp.caption + "' ('" + tmp.id + "') nicht gefunden.", CLog.Errortype.warning, "kwtemnofou",CLog.Itemtype.template,tmp.id);
                            }
                        }
                    }
                }
            }
            else
            {
                CLog.logError("Keine Templates vorhanden.", CLog.Errortype.warning, "kwnotempl", CLog.Itemtype.none, 0);
                valid = false;
            }

            //validate floors
            CLog.logInfo("START validate floors");
            if (_floors != null && _floors.Count > 0)
            {
                // Holds the IDs seen so far in list order; each later floor with an already-seen
                // ID is reported and is still linked below.
                List<Int64> l_idList = new List<long>();

                foreach (Quadconverter.Datatypes.CFloor floor in _floors)
                {
                    Quadconverter.Datatypes.CFloor l_floor = floor;
                    Quadconverter.Datatypes.CFloor l_up = null;
                    if (l_idList.Contains(l_floor.id))
                    {
                        CLog.logError("FloorID (" + l_floor.id + ") ist doppelt.", CLog.Errortype.fatal, "kfdoubfloo", CLog.Itemtype.floor, l_floor.id);
                        valid = false;
                    }
                    l_idList.Add(l_floor.id);

                    // Looks up the parent by pidNo. When none is found, pidNo 0 marks a root and
                    // any other value is a missing parent.
                    if (Quadconverter.Datatypes.CFloor.getFloorByID(l_floor.pidNo, _floors) == null)
                    {
                        if (l_floor.pidNo == 0)
                        {
                            // its a root floor! 
                            rootFloors.Add(l_floor);
                        }
                        else
                        {
                            CLog.logError("Floor " + l_floor + ": Elternfloor nicht gefunden", CLog.Errortype.fatal, "kffloopar", CLog.Itemtype.floor, l_floor.id);
                            valid = false;
                        }

                    }
                    else
                    {
                        // Walks up the links made so far. Coming back to this floor means that
                        // linking it would close a loop, so it stays unlinked.
                        l_up = Quadconverter.Datatypes.CFloor.getFloorByID(l_floor.pidNo, _floors);
                        // Follows pidNo only through floors already marked isChild, so the walk
                        // stops at the first floor not yet linked. Example: A (id 1, parent 2)
                        // then B (id 2, parent 1). A's walk reaches B, which is not linked, so A
                        // goes under B. B's walk goes to A, which is linked, and then back to B
                        // itself, so B stays unlinked and is reported below.
                        while (l_up != null && l_up != l_floor)
                        {
                            l_up = l_up.isChild ? Quadconverter.Datatypes.CFloor.getFloorByID(l_up.pidNo, _floors) : null;
                        }
                        // Only a floor whose walk ended without meeting itself is attached to its
                        // parent and marked isChild, which keeps the links free of loops.
                        if (l_up == null)
                        {
                            Quadconverter.Datatypes.CFloor.getFloorByID(l_floor.pidNo, _floors).childFloors.Add(l_floor);
                            l_floor.isChild = true;
                        }
                    }

                    // A floor that is its own parent, or its own ancestor through a loop.
                    if (l_floor.id == l_floor.pidNo || l_up == l_floor)
                    {
                        // A floor that is its own parent meets both tests: its parent lookup
                        // returns itself, so the walk stops at once with l_up equal to the floor.
                        CLog.logError("Floor " + l_floor + ": darf kein eigener Elternfloor sein", CLog.Errortype.fatal, "kfflooown",CLog.Itemtype.floor,l_floor.id);
                        valid = false;
                    }
                }
                // Runs checkFloorsRec from every floor, not just from roots, so a nested floor is
                // checked once for itself and once for each ancestor, and one floor can be logged
                // several times.
                foreach (Quadconverter.Datatypes.CFloor floor in _floors)
                {
                    Quadconverter.Datatypes.CFloor l_floor = floor;
                    checkFloorsRec(l_floor);
                }
            }
            else
            {
                CLog.logError("Keine Floors vorhanden.", CLog.Errortype.warning, "kwnofloo", CLog.Itemtype.none, 0);
                valid = false;
            }

            //validate rooms
            CLog.logInfo("START validate rooms");
            if (_rooms != null && _rooms.Count > 0)
            {
                // Room IDs are checked for duplicates the same way as floor IDs; a duplicate is
                // reported but still attached and linked.
                List<Int64> l_idList = new List<long>();

                foreach (Quadconverter.Datatypes.CRoom room in _rooms)
                {
                    if (l_idList.Contains(room.id))
                    {
                        CLog.logError("RaumID (" + room.id + ") ist doppelt.", CLog.Errortype.fatal, "kfdoubroom", CLog.Itemtype.room, room.id);
                        valid = false;
                    }
                    l_idList.Add(room.id);

                    // floorID must name a floor in the floors list; when it does, the room is
                    // appended to that floor's childRooms.
                    if (Quadconverter.Datatypes.CFloor.getFloorByID(room.floorID, _floors) == null)
                    {
                        CLog.logError("Raum " + room + ": Elternraum nicht gefunden.", CLog.Errortype.fatal, "kfroompar", CLog.Itemtype.room, room.id);
                        valid = false;
                    }
                    else
                    {
                        Quadconverter.Datatypes.CFloor.getFloorByID(room.floorID, _floors).childRooms.Add(room);
                    }

                    if (room.deviceIDsToUsergroup.Keys.Count > 0)
                    {
                        // Resolves each device ID of the room into the three dictionaries keyed by
                        // the CDevice object, copying the values from the matching ID-keyed
                        // dictionaries. Example: key 42 with device 42 present fills
                        // devicesToUsergroup[device 42] from deviceIDsToUsergroup[42]; an unknown
                        // ID is reported and skipped.
                        foreach (Int64 deviceid in room.deviceIDsToUsergroup.Keys)
                        {
                          if (Quadconverter.Datatypes.CDevice.getDeviceByID(deviceid, _devices) == null)
                            {
                              CLog.logError("GeräteID " + deviceid + " für den Raum " + room.ToString() + " wurde nicht gefunden.", CLog.Errortype.fatal, "kfroomdev", CLog.Itemtype.room, room.id);
                                valid = false;
                                continue;
                            }
                            else
                            {
                                // Assigning through the indexer overwrites an earlier entry for
                                // the same device instead of throwing on a repeat.
                                room.devicesToUsergroup[Quadconverter.Datatypes.CDevice.getDeviceByID(deviceid, _devices)] = room.deviceIDsToUsergroup[deviceid];
                                room.devicesToCaption[Quadconverter.Datatypes.CDevice.getDeviceByID(deviceid, _devices)] = room.deviceIDsToCaption[deviceid];
                                room.devicesToIphoneVisibility[Quadconverter.Datatypes.CDevice.getDeviceByID(deviceid, _devices)] = room.deviceIDsToIphoneVisibility[deviceid];
                            }
                        }
                    }
                }
                // Runs the floor check again now that rooms are attached, so a floor that holds
                // both child floors and rooms is reported here.
                foreach (Quadconverter.Datatypes.CFloor floor in _floors)
                {
                    Quadconverter.Datatypes.CFloor l_floor = floor;
                    checkFloorsRec(l_floor);
                }
            }
            else
            {
                CLog.logError("Keine Räume vorhanden.", CLog.Errortype.warning, "kwnoroom", CLog.Itemtype.none, 0);
                valid = false;
            }

            //validate devices
            CLog.logInfo("START validate devices");
            if (_devices != null && _devices.Count > 0)
            {
                foreach (Quadconverter.Datatypes.CDevice device in _devices)
                {
                    foreach (Quadconverter.Datatypes.CSlot slot in device.tplToslotIDs.Keys)
                    {
                        // A slot mapped to 0 counts as not connected; every other value passes
                        // this check.
                        if (device.tplToslotIDs[slot] == 0)
                        {
                            CLog.logError("Slot " + slot + " im Gerät " + device + " ist nicht verbunden.", CLog.Errortype.fatal, "kwslotcon",CLog.Itemtype.device,device.id);
                            valid = false;
                        }
                    }
                    // A device with a timer needs a nonzero timer_id, which CTemp writes into
                    // every timer line.
                    if (device.has_timer && device.timer_id == 0)
                    {
                        CLog.logError("TimerID=0 in Gerät: " + device.ToString(), CLog.Errortype.fatal, "kfdevtim", CLog.Itemtype.device,device.id);
                        valid = false;
                    }
                }
            }
            else
            {
                CLog.logError("Keine Geräte vorhanden.", CLog.Errortype.warning, "kwnodev", CLog.Itemtype.none, 0);
                valid = false;
            }

            // validate functions
            CLog.logInfo("START validate functions");
            // Links each function device to its CDevice, looking it up in CReader.devices rather
            // than in the _devices argument. A missing device is logged with the function device's
            // own id and does not change the result.
            if (CReader.functiones != null)
            {
                foreach (Quadconverter.Datatypes.CFunction function in CReader.functiones)
                {
                    if (function.functiondevices != null)
                    {
                        foreach (Quadconverter.Datatypes.CFunctionDevice functiondevice in function.functiondevices)
                        {
                            Quadconverter.Datatypes.CDevice l_device = Quadconverter.Datatypes.CDevice.getDeviceByID(functiondevice.deviceid, CReader.devices);
                            if (l_device != null)
                            {
                                functiondevice.device = l_device;
                            }
                            else
                            {
                                CLog.logError("Konnte Gerät '" + functiondevice.id + "' für Funktion '" + function.caption + "' nicht finden.", CLog.Errortype.fatal, "kffundevnf", CLog.Itemtype.floor,function.id);
                            }
                        }
                    }
                }
            }

            //validate menues
            CLog.logInfo("START validate menues");
            if (CReader.menues != null && CReader.menues.Count > 0)
            {
                foreach (Quadconverter.Datatypes.CMenu menu in CReader.menues)
                {
                    // A menu whose roomID names no room is an error only when its list value is 2;
                    // otherwise the room link is set when found and left alone when not.
                    if (Quadconverter.Datatypes.CRoom.getRoomByID(menu.roomID, _rooms) == null)
                    {
                        if (menu.list == 2)
                        {
                            CLog.logError("Menue " + menu.ToString() + ": Raum nicht gefunden.", CLog.Errortype.fatal, "kfmenuroom", CLog.Itemtype.menu, menu.id);
                            valid = false;
                        }
                    }
                    else
                    {
                        menu.room = Quadconverter.Datatypes.CRoom.getRoomByID(menu.roomID, _rooms);
                    }

                    // Functions are looked up by a string key, so the numeric functionID is
                    // converted first; a missing function is an error only when list is 3.
                    if (Quadconverter.Datatypes.CFunction.getFunctionByID(menu.functionID.ToString(), CReader.functiones) == null)
                    {
                        if (menu.list == 3)
                        {
                            CLog.logError("Menue " + menu.ToString() + ": Funktion nicht gefunden.", CLog.Errortype.fatal, "kfmenufunc", CLog.Itemtype.menu, menu.id);
                            valid = false;
                        }
                    }
                    else
                    {
                        menu.function = Quadconverter.Datatypes.CFunction.getFunctionByID(menu.functionID.ToString(), CReader.functiones);
                    }

                    // Every menu needs a nonempty img.
                    if (menu.img == null || menu.img == "")
                    {
                        CLog.logError("Menue " + menu.ToString() + ": Symbol fehlt.", CLog.Errortype.fatal, "kfmenusymnf", CLog.Itemtype.menu, menu.id);
                        valid = false;
                    }

                    // validate browser data:
                    if (menu.urlmode == 1)
                    {
                        // Logged without making the result invalid.
                        if (menu.url0 == null || menu.url0 == "")
                        {
                            CLog.logError("URL des Browser ist ungültig", CLog.Errortype.fatal, "kfbrowsempty", CLog.Itemtype.menu, menu.id);
                        }
                        // check for http extention
                        if (menu.url0 != null && !menu.url0.StartsWith("http://") && !menu.url0.StartsWith("https://"))
                        {
                            menu.url0 = "http://" + menu.url0;
                        }
                    }
                    if (menu.urlmode == 2)
                    {
                        // check for http extentions
                        if (!String.IsNullOrEmpty(menu.url1) && !menu.url1.StartsWith("http://") && !menu.url1.StartsWith("https://"))
                        {
                            menu.url1 = "http://" + menu.url1;
                        }
                        if (!String.IsNullOrEmpty(menu.url2) && !menu.url2.StartsWith("http://") && !menu.url2.StartsWith("https://"))
                        {
                            menu.url2 = "http://" + menu.url2;
                        }
                        if (!String.IsNullOrEmpty(menu.url3) && !menu.url3.StartsWith("http://") && !menu.url3.StartsWith("https://"))
                        {
                            menu.url3 = "http://" + menu.url3;
                        }
                        if (!String.IsNullOrEmpty(menu.url4) && !menu.url4.StartsWith("http://") && !menu.url4.StartsWith("https://"))
                        {
                            menu.url4 = "http://" + menu.url4;
                        }
                        if (!String.IsNullOrEmpty(menu.url5) && !menu.url5.StartsWith("http://") && !menu.url5.StartsWith("https://"))
                        {
                            menu.url5 = "http://" + menu.url5;
                        }
                    }
                }
            }
            else
            {
                CLog.logError("Kein Menü vorhanden.", CLog.Errortype.warning, "kwnomenu", CLog.Itemtype.none, 0);
                valid = false;
            }

            //validate plugins.
            CLog.logInfo("START validate plugins");
            // For each plugin with an instance limit, counts how many of its instances each user
            // group can see, and reports every instance of the plugin when some group sees more
            // than instanceCount. These findings are only logged.
            if (CReader.plugins != null && CReader.plugins.Count > 0)
            {
                foreach (Quadconverter.Datatypes.CPlugin plugin in CReader.plugins)
                {
                    // An instanceCount of 0 or below skips the check for that plugin.
                    if (plugin.instanceCount > 0)
                    {
                        // Index j holds the count for user group j; index 0 is never incremented
                        // or read.
                        int[] usrgrps = new int[61];
                        int maxusr = 0;
                        for (int j = 0; j < usrgrps.Length; j++) usrgrps[j] = 0;

                        foreach (Quadconverter.Datatypes.CPluginInstance inst in CReader.pluginInstances)
                        {
                            Quadconverter.Datatypes.CPluginInstance inst2 = inst;
                            if (inst2.parentPlugin == plugin)
                            {
                                for (int j = 0; j < usrgrps.Length; j++)
                                {
                                    // The mask is 2^(j-1), the bit for group j: j = 3 gives 2 << 2
                                    // = 8, halved to 4. For j = 0, C# masks the shift count -1 to
                                    // 63, which pushes the bit out of the long, so the mask is 0.
                                    usrgrps[j] += (((inst2.usergrps & ((((ulong)(2L << (j - 1))) / 2))) > (ulong)0)?1:0);
                                }
                            }
                        }

                        string info = "";
                        // Starts at 1 to skip the unused slot; info collects each group over the
                        // limit as "j, ".
                        for (int j = 1; j < usrgrps.Length; j++)
                        {
                            if (maxusr < usrgrps[j]) maxusr = usrgrps[j];
                            if (usrgrps[j] > plugin.instanceCount) info += (j).ToString() + ", ";
                        }
                        // Example: with instanceCount 1 and two instances both visible to groups 1
                        // and 3, both groups count 2, so info is "1, 3, " and each instance gets
                        // "1, 3" as detail.
                        if (maxusr > plugin.instanceCount)
                        {
                            foreach (Quadconverter.Datatypes.CPluginInstance inst in CReader.pluginInstances)
                            {
                                Quadconverter.Datatypes.CPluginInstance inst2 = inst;
                                if (inst2.parentPlugin == plugin)
                                {
                                    // info cannot be empty here, because maxusr above the limit
                                    // means at least one group was appended, so cutting the
                                    // trailing ", " stays in range.
                                    CLog.logError("Maximale Anzahl bei Instanzen eines Plugins überschritten", CLog.Errortype.fatal, "kfmaxplug", CLog.Itemtype.plugin, inst2.id, info.Substring(0, info.Length - 2));
                                }
                            }
                        }
                    }
                }
            }

            // validate myTouchButtons
            CLog.logInfo("START validate MyTouchButtons");
            // Each user group may see at most one MyTouch list. Lists are counted per group with
            // the same bit masks as the plugin check, while each button's symbol is checked and
            // its URLs normalised.
            if (CReader.myTouchButtons != null && CReader.myTouchButtons.Count > 0)
            {
                // Counts span all lists together, unlike the per-plugin arrays above.
                int[] usrgrps = new int[61];
                ulong busrgrps = 0;
                for (int j = 0; j < usrgrps.Length; j++) usrgrps[j] = 0;

                foreach (Quadconverter.Datatypes.CMyTouchButtons list in CReader.myTouchButtons)
                {
                    Quadconverter.Datatypes.CMyTouchButtons list2 = list;
                    for (int j = 0; j < usrgrps.Length; j++)
                    {
                        usrgrps[j] += (((list2.usergrps & ((((ulong)(2L << (j - 1))) / 2))) > (ulong)0) ? 1 : 0);
                    }
                    foreach (Quadconverter.Datatypes.CMyTouchButton button in list.buttons)
                    {
                        // Every button needs a nonempty img; unlike a missing URL, a missing img
                        // makes the result false.
                        if (button.img == null || button.img == "")
                        {
                            CLog.logError("MyTouchbutton " + button.ToString() + ": Symbol fehlt.", CLog.Errortype.fatal, "kfmytosymnf", CLog.Itemtype.myTouchButton, button.id);
                            valid = false;
                        }

                        // validate browser data:
                        if (button.urlmode == 1)
                        {
                            // As for menus, an empty url0 is logged without affecting the result.
                            if (button.url0 == null || button.url0 == "")
                            {
                                CLog.logError("URL des Browser ist ungültig", CLog.Errortype.fatal, "kfbrowsempty", CLog.Itemtype.myTouchButton, button.id);
                            }
                            // check for http extention
                            if (button.url0 != null && !button.url0.StartsWith("http://") && !button.url0.StartsWith("https://"))
                            {
                                button.url0 = "http://" + button.url0;
                            }
                        }
                        if (button.urlmode == 2)
                        {
                            // check for http extentions
                            if (!String.IsNullOrEmpty(button.url1) && !button.url1.StartsWith("http://") && !button.url1.StartsWith("https://"))
                            {
                                button.url1 = "http://" + button.url1;
                            }
                            if (!String.IsNullOrEmpty(button.url2) && !button.url2.StartsWith("http://") && !button.url2.StartsWith("https://"))
                            {
                                button.url2 = "http://" + button.url2;
                            }
                            if (!String.IsNullOrEmpty(button.url3) && !button.url3.StartsWith("http://") && !button.url3.StartsWith("https://"))
                            {
                                button.url3 = "http://" + button.url3;
                            }
                            if (!String.IsNullOrEmpty(button.url4) && !button.url4.StartsWith("http://") && !button.url4.StartsWith("https://"))
                            {
                                button.url4 = "http://" + button.url4;
                            }
                            if (!String.IsNullOrEmpty(button.url5) && !button.url5.StartsWith("http://") && !button.url5.StartsWith("https://"))
                            {
                                button.url5 = "http://" + button.url5;
                            }
                        }
                    }
                }

                // Builds busrgrps with the bit of every group seen by more than one list. Example:
                // list A for groups 1 and 2 and list B for group 2 give group 2 a count of 2, so
                // busrgrps is 2 (bit 1).
                for (int j = 1; j < usrgrps.Length; j++)
                {
                    if (1 < usrgrps[j]) busrgrps |= ((((ulong)(2L << (j - 1))) / 2));
                }

                if (busrgrps >= 1)
                {
                    foreach (Quadconverter.Datatypes.CMyTouchButtons list in CReader.myTouchButtons)
                    {
                        Quadconverter.Datatypes.CMyTouchButtons list2 = list;
                        // Every list that shares a bit with busrgrps is reported, so in the
                        // example both A and B are reported, since each includes group 2. These
                        // findings do not change the result.
                        if ((list2.usergrps & busrgrps) != 0)
                        {
                            CLog.logError("Mehr als ein MyTouch pro Benutzer definiert", CLog.Errortype.fatal, "kfmaxmyto", CLog.Itemtype.myTouchButton, list2.id);
                        }
                    }
                }
            }

            // validate Browsers
            CLog.logInfo("START validate Browsers");
            // Browsers follow the same one-per-group scheme and URL rules as MyTouch lists,
            // without a symbol check.
            if (CReader.browsers != null && CReader.browsers.Count > 0)
            {
                int[] usrgrps = new int[61];
                ulong busrgrps = 0;
                for (int j = 0; j < usrgrps.Length; j++) usrgrps[j] = 0;

                foreach (Quadconverter.Datatypes.CBrowser list in CReader.browsers)
                {
                    Quadconverter.Datatypes.CBrowser list2 = list;
                    for (int j = 0; j < usrgrps.Length; j++)
                    {
                        usrgrps[j] += (((list2.usergrps & ((((ulong)(2L << (j - 1))) / 2))) > (ulong)0) ? 1 : 0);
                    }
                    // validate browser data:
                    if (list2.urlmode == 1)
                    {
                        if (list2.url0 == null || list2.url0 == "")
                        {
                            // Only logged.
                            CLog.logError("URL des Browser ist ungültig", CLog.Errortype.fatal, "kfbrowsempty", CLog.Itemtype.browser, list2.id);
                        }
                        // check for http extention
                        if (list2.url0 != null && !list2.url0.StartsWith("http://") && !list2.url0.StartsWith("https://"))
                        {
                            list2.url0 = "http://" + list2.url0;
                        }
                    }
                    if (list2.urlmode == 2)
                    {
                        // check for http extentions
                        if (!String.IsNullOrEmpty(list2.url1) && !list2.url1.StartsWith("http://") && !list2.url1.StartsWith("https://"))
                        {
                            list2.url1 = "http://" + list2.url1;
                        }
                        if (!String.IsNullOrEmpty(list2.url2) && !list2.url2.StartsWith("http://") && !list2.url2.StartsWith("https://"))
                        {
                            list2.url2 = "http://" + list2.url2;
                        }
                        if (!String.IsNullOrEmpty(list2.url3) && !list2.url3.StartsWith("http://") && !list2.url3.StartsWith("https://"))
                        {
                            list2.url3 = "http://" + list2.url3;
                        }
                        if (!String.IsNullOrEmpty(list2.url4) && !list2.url4.StartsWith("http://") && !list2.url4.StartsWith("https://"))
                        {
                            list2.url4 = "http://" + list2.url4;
                        }
                        if (!String.IsNullOrEmpty(list2.url5) && !list2.url5.StartsWith("http://") && !list2.url5.StartsWith("https://"))
                        {
                            list2.url5 = "http://" + list2.url5;
                        }
                    }
                }

                for (int j = 1; j < usrgrps.Length; j++)
                {
                    // Group j adds bit j-1 when two or more browsers include it.
                    if (1 < usrgrps[j]) busrgrps |= ((((ulong)(2L << (j - 1))) / 2));
                }

                if (busrgrps >= 1)
                {
                    foreach (Quadconverter.Datatypes.CBrowser list in CReader.browsers)
                    {
                        Quadconverter.Datatypes.CBrowser list2 = list;
                        if ((list2.usergrps & busrgrps) != 0)
                        {
                            CLog.logError("Mehr als ein Browser pro Benutzer definiert", CLog.Errortype.fatal, "kfmaxbrow", CLog.Itemtype.browser, list2.id);
                        }
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Returns true if the file loads as an XML document, and false after logging the exception
        /// text for any failure, including a missing file.
        /// </summary>
        public static bool validateXML(String _filename)
        {
            try
            {
                System.Xml.XmlDocument l_xml = new System.Xml.XmlDocument();
                // A null XmlResolver keeps Load from fetching external resources such as a
                // referenced DTD.
                l_xml.XmlResolver = null;
                l_xml.Load(_filename);               
            }
            catch (Exception l_ex)
            {
                CLog.logError("XML- Datei '" + _filename + "' ist ungültig (" + l_ex.ToString() + ")", CLog.Errortype.fatal, "kfxmlval", CLog.Itemtype.none, 0);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Logs a floor that has both child floors and child rooms, then checks each child floor
        /// the same way; it never touches the validate result.
        /// </summary>
        public static void checkFloorsRec(Quadconverter.Datatypes.CFloor _floor)
        {
            if (_floor.childFloors.Count > 0 && _floor.childRooms.Count > 0) CLog.logError("Ebene enthält Ebenen und Räume", CLog.Errortype.fatal, "kfflooroom", CLog.Itemtype.floor, _floor.id);

            // Ends because floors are linked without loops.
            foreach (Quadconverter.Datatypes.CFloor sub_floor in _floor.childFloors)
            {                             
                 checkFloorsRec(sub_floor);
            }
        }

    }
}
