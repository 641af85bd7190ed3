/*
 * Rebuilds the side tree of editable properties for the full map chosen in mapNumberUpDown,
 * pairing each TreeNode with one or more input controls through customTreeView1.addControl. Each
 * control is seeded from allmaps[mapnum] and gets a delegate that writes edits back to that map
 * entry, usually sets its modified flag, and then calls GenerateEntireMap and/or DrawMap so the
 * preview follows the edit. The delegates capture mapnum and the per-item piece, object or trigger
 * references, so they act on those objects directly. Adding or deleting an item calls
 * UpdateSelectedMap again, which discards and rebuilds the whole tree. The method also resets
 * scrolling and derives the horizontal and vertical scroll limits from the extents of the placed
 * layer pieces.
 */
using System;
using System.Windows.Forms;

namespace Ralrator {
	public partial class FullMapEditorControl : UserControl, SomeditVScrollable, MouseWheelControl{
		#region Selection/Tree Stuff
		/// <summary>
		/// Builds the tree inside one try block, so an exception anywhere stops the build part-way,
		/// is logged, and leaves the tree hidden; the closing DrawMap still runs in either case.
		/// </summary>
		public void UpdateSelectedMap() {
			try {
			// mapnum is a local so that every delegate below captures this map number;
			// fullmapnumber keeps it on the instance for the rest of the control.
			int mapnum = (int)mapNumberUpDown.Value;
			fullmapnumber = mapnum;

			// A newly selected or rebuilt map starts at the top-left; both scroll bars are set to
			// 0 so their thumbs match the zeroed offsets.
			hscroll = 0;
			vscroll = 0;
			somEditVScroll1.setValue(0);
			somEditVScroll2.setValue(0);

			// maxPanX first collects the largest right edge, in tiles, over both layers' pieces;
			// it is reset and reused later for the bottom edge.
			int maxPanX = 0;

			// The tree stays hidden while it is cleared and refilled and is shown again only at
			// the end of the try block.
			customTreeView1.Visible = false;
			customTreeView1.clear();
			TreeNode mapNode = new TreeNode("Map "+mapnum);
			TreeNode tileset8Node = new TreeNode("8x8 Tileset: ");
			NumericUpDown tileset8UpDown = new NumericUpDown();
			// Maximum is set before Value, so a stored tileset8 above 36 throws here and sends the
			// whole rebuild to the catch block.
			tileset8UpDown.Maximum = 36; tileset8UpDown.Value = allmaps[mapnum].tileset8;
			tileset8UpDown.Width=50;
			// The ValueChanged delegate is attached after the initial Value, so seeding does not
			// mark the map modified; later edits regenerate the whole map because the tileset
			// affects every tile.
			tileset8UpDown.ValueChanged+=delegate {
				allmaps[mapnum].tileset8 = (int)tileset8UpDown.Value;
				allmaps[mapnum].modified=true;
				GenerateEntireMap(); DrawMap();
			};
            customTreeView1.addControl(tileset8Node, tileset8UpDown);
			mapNode.Nodes.Add(tileset8Node);
			
			TreeNode tileset16Node = new TreeNode("16x16 Tileset: ");
			NumericUpDown tileset16UpDown = new NumericUpDown();
			tileset16UpDown.Maximum = 31; tileset16UpDown.Value = allmaps[mapnum].tileset16;
			tileset16UpDown.Width=50;
			
			tileset16UpDown.ValueChanged+=delegate {
				allmaps[mapnum].tileset16 = (int)tileset16UpDown.Value;
				allmaps[mapnum].modified=true;
				GenerateEntireMap(); DrawMap();
			};
            customTreeView1.addControl(tileset16Node, tileset16UpDown);
			mapNode.Nodes.Add(tileset16Node);
			
			TreeNode collisionLayerNode = new TreeNode("Collision layer: ");
            ComboBox collisionCombo = new ComboBox();
			collisionCombo.Items.Add("Layer 1"); collisionCombo.Items.Add("Layer 2");
			// The display strings double as the stored encoding: this line maps the bool to a
			// string and the delegate maps the selected string back with an exact comparison
			// against "Layer 2".
			collisionCombo.SelectedItem = allmaps[mapnum].useLayer2Collision? "Layer 2":"Layer 1";
			collisionCombo.Width = 100;
			// DropDownList stops free typing, so SelectedItem is always one of the two added
			// strings when the delegate reads it.
			collisionCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			
			// Attached after the initial selection, so building the tree does not set modified;
			// only a user change does.
			collisionCombo.SelectedIndexChanged+=delegate {
				allmaps[mapnum].useLayer2Collision = (string)collisionCombo.SelectedItem == "Layer 2";
				allmaps[mapnum].modified = true;
				GenerateEntireMap(); DrawMap();
			};
			customTreeView1.addControl(collisionLayerNode, collisionCombo);
			mapNode.Nodes.Add(collisionLayerNode);

			TreeNode layer1offsetNode = new TreeNode("Layer1 tiles: ");
            ComboBox layer1Combo = new ComboBox();
			layer1Combo.Items.Add("Background"); layer1Combo.Items.Add("Foreground");
			// Any non-zero layer1offset shows as Foreground, while the delegate writes back only 0
			// or 192, so changing the combo normalises the stored value to one of those two.
			layer1Combo.SelectedItem = allmaps[mapnum].layer1offset == 0 ? "Background":"Foreground";
			layer1Combo.Width = 100;
			layer1Combo.DropDownStyle = ComboBoxStyle.DropDownList;
			
			layer1Combo.SelectedIndexChanged+=delegate {
				// Example: picking Foreground stores 192, picking Background stores 0; the whole
				// map is then regenerated with the new offset.
				allmaps[mapnum].layer1offset = (string)layer1Combo.SelectedItem == "Background"? 0 : 192;
				allmaps[mapnum].modified = true;
				GenerateEntireMap(); DrawMap();
			};
			customTreeView1.addControl(layer1offsetNode, layer1Combo);
			mapNode.Nodes.Add(layer1offsetNode);
			
			TreeNode layer2offsetNode = new TreeNode("Layer2 tiles: ");
            ComboBox layer2Combo = new ComboBox();
			layer2Combo.Items.Add("Background"); layer2Combo.Items.Add("Foreground");
			layer2Combo.SelectedItem = allmaps[mapnum].layer2offset == 0? "Background":"Foreground";
			layer2Combo.Width = 100;
			layer2Combo.DropDownStyle = ComboBoxStyle.DropDownList;
			
			layer2Combo.SelectedIndexChanged+=delegate {
				// Same 0/192 mapping as layer 1, applied to layer2offset.
				allmaps[mapnum].layer2offset = (string)layer2Combo.SelectedItem == "Background"? 0 : 192;
				allmaps[mapnum].modified = true;
				GenerateEntireMap(); DrawMap();
			};
			customTreeView1.addControl(layer2offsetNode, layer2Combo);
			mapNode.Nodes.Add(layer2offsetNode);
			
			TreeNode paletteSetNode = new TreeNode("Palette set: ");
			NumericUpDown paletteUpDown = new NumericUpDown();
			// Palette sets range 0..127 here; Maximum precedes Value for the same range-check
			// reason as the tileset controls.
			paletteUpDown.Maximum = 127; paletteUpDown.Value = allmaps[mapnum].paletteSet;
			paletteUpDown.Width=50;
			paletteUpDown.ValueChanged+=delegate {
				allmaps[mapnum].paletteSet = (int)paletteUpDown.Value;
				allmaps[mapnum].modified = true;
				GenerateEntireMap(); DrawMap();
			};
			customTreeView1.addControl(paletteSetNode, paletteUpDown);
			LinkLabel paletteLink = new LinkLabel();
			paletteLink.Text = "View/Edit";
			// The link opens the palette set currently shown in the up-down, which after any edit
			// equals the stored paletteSet.
			paletteLink.Click+=delegate {
				Form1.instance.showPaletteSet((int)paletteUpDown.Value);
			};
			// A node can carry several controls; the palette node gets both the number and the
			// link.
			customTreeView1.addControl(paletteSetNode, paletteLink);
			mapNode.Nodes.Add(paletteSetNode);
			
			TreeNode displaySettingsNode = new TreeNode("Display settings: ");
			NumericUpDown displayUpDown = new NumericUpDown();
			displayUpDown.Maximum = 63; displayUpDown.Value = allmaps[mapnum].displaySettingsIndex;
			displayUpDown.Width=50;
			displayUpDown.ValueChanged+=delegate {
				// The cast to byte is lossless because the up-down's Maximum is 63.
				allmaps[mapnum].displaySettingsIndex = (byte)displayUpDown.Value;
				allmaps[mapnum].modified = true;
				GenerateEntireMap(); DrawMap();
			};
			customTreeView1.addControl(displaySettingsNode, displayUpDown);
			LinkLabel displayLink = new LinkLabel();
			displayLink.Text = "View/Edit";
			displayLink.Click+=delegate {
				Form1.instance.showDisplaySettings((int)displayUpDown.Value);
			};
			customTreeView1.addControl(displaySettingsNode, displayLink);
			mapNode.Nodes.Add(displaySettingsNode);
			
			TreeNode flammieAvailableNode = new TreeNode("Flammie available: ");
			mapNode.Nodes.Add(flammieAvailableNode);
            // getYesNoCombo seeds the Yes/No selection from the bool; the delegate compares
            // against "Yes". Only modified is set here, with no regeneration or redraw.
            ComboBox flammieCombo = getYesNoCombo(allmaps[mapnum].flammieAvailable);
			flammieCombo.SelectedIndexChanged+=delegate {
				allmaps[mapnum].flammieAvailable = (string)flammieCombo.SelectedItem == "Yes";
				allmaps[mapnum].modified = true;
			};
			customTreeView1.addControl(flammieAvailableNode, flammieCombo);
			
			TreeNode magicRopeAvailableNode = new TreeNode("Magic Rope available: ");
			mapNode.Nodes.Add(magicRopeAvailableNode);
            ComboBox magicRopeCombo = getYesNoCombo(allmaps[mapnum].magicRopeAvailable);
			magicRopeCombo.SelectedIndexChanged+=delegate {
				allmaps[mapnum].magicRopeAvailable = (string)magicRopeCombo.SelectedItem == "Yes";
				allmaps[mapnum].modified = true;
			};
			customTreeView1.addControl(magicRopeAvailableNode, magicRopeCombo);

			// The trigger type is found from the raw data value; the value control below edits
			// only the offset within that type's range, and data is rebuilt as lowerBoundValue
			// plus that offset.
			fullmap.TriggerTypeEnum currentWalkonEventType = fullmap.TriggerTypeEnum.getByValue(allmaps[mapnum].walkOnEvent.data);

			TreeNode hasWalkonEventNode = new TreeNode("Has walk-on trigger: ");
			TreeNode walkonEventTypeNode = new TreeNode("Walk-on trigger type: ");
			TreeNode walkonEventValueNode = new TreeNode("Walk-on trigger value: ");
			mapNode.Nodes.Add(hasWalkonEventNode);
			mapNode.Nodes.Add(walkonEventTypeNode);
			mapNode.Nodes.Add(walkonEventValueNode);

            ComboBox hasWalkonCombo = getYesNoCombo(allmaps[mapnum].hasWalkonEvent);
            ComboBox walkonTypeCombo = new ComboBox();
			walkonTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (fullmap.TriggerTypeEnum trigEnum in fullmap.TriggerTypeEnum.values) {
				walkonTypeCombo.Items.Add(trigEnum);
			}
			walkonTypeCombo.SelectedItem = currentWalkonEventType;
            NumericUpDown walkonValue = new NumericUpDown();
			// On a type change, data is reset to the new type's lowerBoundValue and the offset to
			// 0; Value is zeroed before Maximum is changed so it can never exceed the new maximum,
			// and the ValueChanged it may raise writes that same lower bound again.
			walkonTypeCombo.SelectedIndexChanged+=delegate {
				allmaps[mapnum].walkOnEvent.data = (ushort)((fullmap.TriggerTypeEnum)walkonTypeCombo.SelectedItem).lowerBoundValue;
				walkonValue.Value = 0;
				walkonValue.Maximum = ((fullmap.TriggerTypeEnum)walkonTypeCombo.SelectedItem).upperBoundValue - ((fullmap.TriggerTypeEnum)walkonTypeCombo.SelectedItem).lowerBoundValue;
				allmaps[mapnum].modified = true;
				DrawMap();
			};
            // Example: a type spanning 0x100..0x1FF with data 0x123 gives Maximum 0xFF and an
            // initial value of 0x23; entering 0x40 later stores 0x140.
            walkonValue.Maximum = currentWalkonEventType.upperBoundValue - currentWalkonEventType.lowerBoundValue;
			walkonValue.Value = allmaps[mapnum].walkOnEvent.data - currentWalkonEventType.lowerBoundValue;
			walkonValue.Width = 100;
			walkonValue.Hexadecimal = true;
			walkonValue.ValueChanged+=delegate {
				// The lower bound is read from the currently selected type each time, so data
				// always combines the type in the combo with the offset in the up-down.
				allmaps[mapnum].walkOnEvent.data = (ushort)(((fullmap.TriggerTypeEnum)walkonTypeCombo.SelectedItem).lowerBoundValue + (int)walkonValue.Value);
				allmaps[mapnum].modified = true;
				DrawMap();
			};
			// Choosing No keeps the stored walkOnEvent.data but disables its two editors; choosing
			// Yes re-enables them.
			hasWalkonCombo.SelectedIndexChanged+=delegate {
				walkonValue.Enabled = (string)hasWalkonCombo.SelectedItem == "Yes";
				walkonTypeCombo.Enabled = (string)hasWalkonCombo.SelectedItem == "Yes";
				allmaps[mapnum].hasWalkonEvent = (string)hasWalkonCombo.SelectedItem == "Yes";
				allmaps[mapnum].modified = true;
				DrawMap();
			};
			customTreeView1.addControl(hasWalkonEventNode, hasWalkonCombo);
			customTreeView1.addControl(walkonEventTypeNode, walkonTypeCombo);
			customTreeView1.addControl(walkonEventValueNode, walkonValue);
			// The delegate above does not run during seeding, so the initial disabled state for
			// maps without a walk-on trigger is applied directly.
			if (!allmaps[mapnum].hasWalkonEvent){
                walkonTypeCombo.Enabled = false; walkonValue.Enabled = false;
			}

			// Slots 0, 1 and 2 of specialEvents are shown as the 0xBF, 0xBE and 0xBD events; a
			// missing slot defaults to EVENT_EXECUTOR for display only.
			fullmap.TriggerTypeEnum specialEventBFType
				= fullmap.TriggerTypeEnum.EVENT_EXECUTOR;
			if (allmaps[mapnum].specialEvents.Count >= 1) {
				specialEventBFType = fullmap.TriggerTypeEnum.getByValue(allmaps[mapnum].specialEvents[0].data);
			}
			fullmap.TriggerTypeEnum specialEventBEType
				= fullmap.TriggerTypeEnum.EVENT_EXECUTOR;
			if (allmaps[mapnum].specialEvents.Count >= 2) {
				specialEventBEType = fullmap.TriggerTypeEnum.getByValue(allmaps[mapnum].specialEvents[1].data);
			}
			fullmap.TriggerTypeEnum specialEventBDType
				= fullmap.TriggerTypeEnum.EVENT_EXECUTOR;
			if (allmaps[mapnum].specialEvents.Count >= 3) {
				specialEventBDType = fullmap.TriggerTypeEnum.getByValue(allmaps[mapnum].specialEvents[2].data);
			}

			TreeNode specialEventTileNode = new TreeNode("Special event location: ");
			TreeNode specialEventBFTypeNode = new TreeNode("Special event 0xBF type: ");
			TreeNode specialEventBFValueNode = new TreeNode("Special event 0xBF value: ");
			TreeNode specialEventBETypeNode = new TreeNode("Special event 0xBE type: ");
			TreeNode specialEventBEValueNode = new TreeNode("Special event 0xBE value: ");
			TreeNode specialEventBDTypeNode = new TreeNode("Special event 0xBD type: ");
			TreeNode specialEventBDValueNode = new TreeNode("Special event 0xBD value: ");
			mapNode.Nodes.Add(specialEventTileNode);
			mapNode.Nodes.Add(specialEventBFTypeNode);
			mapNode.Nodes.Add(specialEventBFValueNode);
			mapNode.Nodes.Add(specialEventBETypeNode);
			mapNode.Nodes.Add(specialEventBEValueNode);
			mapNode.Nodes.Add(specialEventBDTypeNode);
			mapNode.Nodes.Add(specialEventBDValueNode);
            ComboBox specialEventTileCombo = new ComboBox();
			specialEventTileCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			// The tile combo holds SpecialEventTileNumberEnum items; their RomValue is used below
			// as the number of special events the map carries.
			foreach (fullmap.SpecialEventTileNumberEnum primaryEvent in fullmap.SpecialEventTileNumberEnum.values) {
				specialEventTileCombo.Items.Add(primaryEvent);
			}
			specialEventTileCombo.SelectedItem = allmaps[mapnum].specialEventType;

			ComboBox specialEventBFTypeCombo = new ComboBox();
			NumericUpDown specialEventBFValue = new NumericUpDown();
			specialEventBFTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (fullmap.TriggerTypeEnum trigEnum in fullmap.TriggerTypeEnum.values) {
				specialEventBFTypeCombo.Items.Add(trigEnum);
			}
			specialEventBFTypeCombo.SelectedItem = specialEventBFType;
			// Every slot delegate checks Count first, so a type or value change on a slot the map
			// does not have is ignored and nothing is written.
			specialEventBFTypeCombo.SelectedIndexChanged+=delegate {
				if (allmaps[mapnum].specialEvents.Count > 0) {
					allmaps[mapnum].specialEvents[0].data = (ushort)((fullmap.TriggerTypeEnum)specialEventBFTypeCombo.SelectedItem).lowerBoundValue;
					allmaps[mapnum].modified = true;
                    // A SOMEDIT_RETURN_DOOR type disables the value editor for this slot; any
                    // other type enables it.
                    specialEventBFValue.Enabled = !((fullmap.TriggerTypeEnum)specialEventBFTypeCombo.SelectedItem == fullmap.TriggerTypeEnum.SOMEDIT_RETURN_DOOR);
					DrawMap();
				}
			};
            specialEventBFValue.Enabled = !(specialEventBFType == fullmap.TriggerTypeEnum.SOMEDIT_RETURN_DOOR);
			specialEventBFValue.Maximum = specialEventBFType.upperBoundValue - specialEventBFType.lowerBoundValue;
            // The value shows 0 when slot 0 does not exist; otherwise it is the offset of the
            // stored data from the slot's type lower bound.
            specialEventBFValue.Value = 0;
			if (allmaps[mapnum].specialEvents.Count > 0) {
				specialEventBFValue.Value = allmaps[mapnum].specialEvents[0].data - specialEventBFType.lowerBoundValue;
			}
			specialEventBFValue.Width = 100;
			specialEventBFValue.Hexadecimal = true;
			// Rebuilds data from the selected type's lowerBoundValue plus the offset, then
			// redraws.
			specialEventBFValue.ValueChanged+=delegate {
				if (allmaps[mapnum].specialEvents.Count > 0) {
					allmaps[mapnum].specialEvents[0].data = (ushort)(((fullmap.TriggerTypeEnum)specialEventBFTypeCombo.SelectedItem).lowerBoundValue + (int)specialEventBFValue.Value);
					allmaps[mapnum].modified = true;
					DrawMap();
				}
			};
			
			ComboBox specialEventBETypeCombo = new ComboBox();
			specialEventBETypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (fullmap.TriggerTypeEnum trigEnum in fullmap.TriggerTypeEnum.values) {
				specialEventBETypeCombo.Items.Add(trigEnum);
			}
			specialEventBETypeCombo.SelectedItem = specialEventBEType;
            NumericUpDown specialEventBEValue = new NumericUpDown();
			// Same pattern as the 0xBF slot, guarded on slot 1 existing.
			specialEventBETypeCombo.SelectedIndexChanged+=delegate {
				if (allmaps[mapnum].specialEvents.Count > 1) {
					allmaps[mapnum].specialEvents[1].data = (ushort)((fullmap.TriggerTypeEnum)specialEventBETypeCombo.SelectedItem).lowerBoundValue;
					allmaps[mapnum].modified = true;
                    specialEventBEValue.Enabled = !((fullmap.TriggerTypeEnum)specialEventBETypeCombo.SelectedItem == fullmap.TriggerTypeEnum.SOMEDIT_RETURN_DOOR);
					DrawMap();
				}
			};
            specialEventBEValue.Enabled = !(specialEventBEType == fullmap.TriggerTypeEnum.SOMEDIT_RETURN_DOOR);
			specialEventBEValue.Maximum = specialEventBEType.upperBoundValue - specialEventBEType.lowerBoundValue;
            specialEventBEValue.Value = 0;
			if (allmaps[mapnum].specialEvents.Count > 1) {
				specialEventBEValue.Value = allmaps[mapnum].specialEvents[1].data - specialEventBEType.lowerBoundValue;
			}
			specialEventBEValue.Width = 100;
			specialEventBEValue.Hexadecimal = true;
			specialEventBEValue.ValueChanged+=delegate {
				if (allmaps[mapnum].specialEvents.Count > 1) {
					allmaps[mapnum].specialEvents[1].data = (ushort)(((fullmap.TriggerTypeEnum)specialEventBETypeCombo.SelectedItem).lowerBoundValue + (int)specialEventBEValue.Value);
					allmaps[mapnum].modified = true;
					DrawMap();
				}
			};
			
			ComboBox specialEventBDTypeCombo = new ComboBox();
			specialEventBDTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (fullmap.TriggerTypeEnum trigEnum in fullmap.TriggerTypeEnum.values) {
				specialEventBDTypeCombo.Items.Add(trigEnum);
			}
			specialEventBDTypeCombo.SelectedItem = specialEventBDType;
            NumericUpDown specialEventBDValue = new NumericUpDown();
			// Same pattern again for slot 2, the 0xBD event.
			specialEventBDTypeCombo.SelectedIndexChanged+=delegate {
				if (allmaps[mapnum].specialEvents.Count > 2) {
					allmaps[mapnum].specialEvents[2].data = (ushort)((fullmap.TriggerTypeEnum)specialEventBDTypeCombo.SelectedItem).lowerBoundValue;
					allmaps[mapnum].modified = true;
                    specialEventBDValue.Enabled = !((fullmap.TriggerTypeEnum)specialEventBDTypeCombo.SelectedItem == fullmap.TriggerTypeEnum.SOMEDIT_RETURN_DOOR);
					DrawMap();
				}
			};
            specialEventBDValue.Enabled = !(specialEventBDType == fullmap.TriggerTypeEnum.SOMEDIT_RETURN_DOOR);
			specialEventBDValue.Maximum = specialEventBDType.upperBoundValue - specialEventBDType.lowerBoundValue;
            specialEventBDValue.Value = 0;
			if (allmaps[mapnum].specialEvents.Count > 2) {
				specialEventBDValue.Value = allmaps[mapnum].specialEvents[2].data - specialEventBDType.lowerBoundValue;
			}
			specialEventBDValue.Width = 100;
			specialEventBDValue.Hexadecimal = true;
			specialEventBDValue.ValueChanged+=delegate {
				if (allmaps[mapnum].specialEvents.Count > 2) {
					allmaps[mapnum].specialEvents[2].data = (ushort)(((fullmap.TriggerTypeEnum)specialEventBDTypeCombo.SelectedItem).lowerBoundValue + (int)specialEventBDValue.Value);
					allmaps[mapnum].modified = true;
					DrawMap();
				}
			};

			// Resizes specialEvents to the RomValue of the chosen tile entry. Growing appends
			// triggers with data 0 at (128,128), and as the list reaches 1, 2 or 3 entries the
			// matching slot editors are reseeded from the new data. Shrinking removes from the
			// end, so going from 3 to 1 drops the 0xBE and 0xBD entries.
			specialEventTileCombo.SelectedIndexChanged+=delegate {
				// Read from the stored specialEventType, which is only overwritten at the end of
				// this delegate, so the old count is still available here.
				byte oldEventCnt = allmaps[mapnum].specialEventType.RomValue;
				byte newEventCnt = ((fullmap.SpecialEventTileNumberEnum) specialEventTileCombo.SelectedItem).RomValue;
				if (oldEventCnt < newEventCnt) {
					for (int i = 0; i < newEventCnt - oldEventCnt; ++i) {
						fullmap.Trigger newTrigger = new fullmap.Trigger();
						newTrigger.data = 0;
						newTrigger.sourcex = 128;
						newTrigger.sourcey = 128;
						newTrigger.visible = true;
						allmaps[mapnum].specialEvents.Add(newTrigger);
						if (allmaps[mapnum].specialEvents.Count == 1) {
							specialEventBFType = fullmap.TriggerTypeEnum.getByValue(allmaps[mapnum].specialEvents[0].data);
							// Setting SelectedItem can raise the slot combo's delegate; that
							// delegate now passes its Count guard and rewrites data to the type's
							// lowerBoundValue before the offset is computed on the next line.
							specialEventBFTypeCombo.SelectedItem = specialEventBFType;
							specialEventBFValue.Value = allmaps[mapnum].specialEvents[0].data - specialEventBFType.lowerBoundValue;
						}
						if (allmaps[mapnum].specialEvents.Count == 2) {
							specialEventBEType = fullmap.TriggerTypeEnum.getByValue(allmaps[mapnum].specialEvents[1].data);
							specialEventBETypeCombo.SelectedItem = specialEventBEType;
							specialEventBEValue.Value = allmaps[mapnum].specialEvents[1].data - specialEventBEType.lowerBoundValue;
						}
						if (allmaps[mapnum].specialEvents.Count == 3) {
							specialEventBDType = fullmap.TriggerTypeEnum.getByValue(allmaps[mapnum].specialEvents[2].data);
							specialEventBDTypeCombo.SelectedItem = specialEventBDType;
							specialEventBDValue.Value = allmaps[mapnum].specialEvents[2].data - specialEventBDType.lowerBoundValue;
						}
					}
				}
				if (oldEventCnt > newEventCnt) {
					for (int i = 0; i < oldEventCnt - newEventCnt; ++i) {
						allmaps[mapnum].specialEvents.RemoveAt(allmaps[mapnum].specialEvents.Count - 1);
					}
				}
				// Each slot's two editors are enabled only when the event count reaches that slot:
				// 0xBF needs at least 1, 0xBE at least 2, 0xBD all 3.
				specialEventBFValue.Enabled = ((fullmap.SpecialEventTileNumberEnum) specialEventTileCombo.SelectedItem).RomValue > 0;
				specialEventBFTypeCombo.Enabled = ((fullmap.SpecialEventTileNumberEnum) specialEventTileCombo.SelectedItem).RomValue > 0;
				specialEventBEValue.Enabled = ((fullmap.SpecialEventTileNumberEnum) specialEventTileCombo.SelectedItem).RomValue > 1;
				specialEventBETypeCombo.Enabled = ((fullmap.SpecialEventTileNumberEnum) specialEventTileCombo.SelectedItem).RomValue > 1;
				specialEventBDValue.Enabled = ((fullmap.SpecialEventTileNumberEnum) specialEventTileCombo.SelectedItem).RomValue > 2;
				specialEventBDTypeCombo.Enabled = ((fullmap.SpecialEventTileNumberEnum) specialEventTileCombo.SelectedItem).RomValue > 2;
				allmaps[mapnum].modified = true;
				allmaps[mapnum].specialEventType = (fullmap.SpecialEventTileNumberEnum) specialEventTileCombo.SelectedItem;
                // The whole map is regenerated because the special event tile setting changed.
                GenerateEntireMap();
				DrawMap();
			};
			customTreeView1.addControl(specialEventTileNode, specialEventTileCombo);
			customTreeView1.addControl(specialEventBFTypeNode, specialEventBFTypeCombo);
			customTreeView1.addControl(specialEventBFValueNode, specialEventBFValue);
			customTreeView1.addControl(specialEventBETypeNode, specialEventBETypeCombo);
			customTreeView1.addControl(specialEventBEValueNode, specialEventBEValue);
			customTreeView1.addControl(specialEventBDTypeNode, specialEventBDTypeCombo);
			customTreeView1.addControl(specialEventBDValueNode, specialEventBDValue);
			// Runs after each slot's own Enabled setup, so slots beyond the stored event count
			// start disabled whatever their type.
			if (allmaps[mapnum].specialEventType.RomValue < 3) {
                specialEventBDTypeCombo.Enabled = false; specialEventBDValue.Enabled = false;
			}
			if (allmaps[mapnum].specialEventType.RomValue < 2) {
                specialEventBETypeCombo.Enabled = false; specialEventBEValue.Enabled = false;
			}
			if (allmaps[mapnum].specialEventType.RomValue < 1) {
                specialEventBFTypeCombo.Enabled = false; specialEventBFValue.Enabled = false;
			}
			
			// A piece's number is stored 2 lower than its index in MapEditorControl.allmaps; its
			// right edge in tiles is x plus that map's width.
			foreach (fullmap.PiecePlacement p in allmaps[mapnum].bgpieces) {
				int index = p.piecenum + 2;
				int newx = p.x + MapEditorControl.allmaps[index].width;
				if (newx > maxPanX) {
					maxPanX = newx;
				}
			}
			
			foreach (fullmap.PiecePlacement p in allmaps[mapnum].fgpieces) {
				int index = p.piecenum + 2;
				int newx = p.x + MapEditorControl.allmaps[index].width;
				if (newx > maxPanX) {
					maxPanX = newx;
				}
			}
			// Tiles are 16 pixels here. Example: a piece at x 10 with width 32 reaches 42 tiles,
			// so the content is 672 pixels wide and maxhscroll is 672 minus pictureBox1Width,
			// which is negative when the view is wider.
			maxhscroll = maxPanX*16 - pictureBox1Width;
            // somEditVScroll2 receives the horizontal total, matching the hscroll reset to 0
            // above.
            somEditVScroll2.setTotalHeight(maxPanX * 16);
			
			// From here maxPanX holds the largest bottom edge (y plus height) over both layers'
			// pieces, collected in the two loops below and used for the vertical limits near the
			// end.
			maxPanX=0;
			
			TreeNode backgroundPiecesNode = new TreeNode("Layer 1 map pieces:");
			Button addBPieceButton = getAddButton();
			// The new piece uses piecenum 3 at (0,0); the tree is then rebuilt so the piece gets
			// its own node, which also resets both scroll positions to 0.
			addBPieceButton.Click+=delegate {
				fullmap.PiecePlacement newP = new fullmap.PiecePlacement();
				newP.piecenum=3;
				newP.x=0;
				newP.y=0;
				newP.visible = true;
				allmaps[mapnum].modified=true;
				allmaps[mapnum].bgpieces.Add(newP);
				UpdateSelectedMap();
				GenerateEntireMap(); DrawMap();
			};
			customTreeView1.addControl(backgroundPiecesNode, addBPieceButton);

			int counter = 0;

			for (int i = 0; i < allmaps[mapnum].bgpieces.Count; ++i) {
				// p is declared inside the loop, so each iteration's delegates capture their own
				// piece and edit it by reference.
				fullmap.PiecePlacement p = (fullmap.PiecePlacement) allmaps[mapnum].bgpieces[i];
				int index = p.piecenum + 2;
				
				int newy = p.y + MapEditorControl.allmaps[index].height;
				if (newy > maxPanX) {
					maxPanX = newy;
				}
				
				counter++;
				TreeNode thisBPiece = new TreeNode("Background piece"+counter);
				TreeNode mapNumNode = new TreeNode("Map: ");
				TreeNode xNode = new TreeNode("X: ");
				TreeNode yNode = new TreeNode("Y: ");
				thisBPiece.Nodes.Add(mapNumNode);
				// The up-down shows index, piecenum plus 2, and the delegate subtracts 2 to store
				// it. Example: choosing 5 stores piecenum 3.
				NumericUpDown mapNumUpDown = getMapNumUpDown(index);
				mapNumUpDown.ValueChanged+=delegate {
					p.piecenum = (ushort) (mapNumUpDown.Value - 2);
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(mapNumNode, mapNumUpDown);
				thisBPiece.Nodes.Add(xNode);
				NumericUpDown xUpDown = getXYUpDown(p.x); 
				xUpDown.ValueChanged+=delegate {
					// The cast to byte relies on getXYUpDown limiting the range; the whole map is
					// regenerated after each move.
					p.x = (byte) xUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(xNode, xUpDown);
				thisBPiece.Nodes.Add(yNode);
				NumericUpDown yUpDown = getXYUpDown(p.y);
				yUpDown.ValueChanged+=delegate {
					p.y = (byte) yUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(yNode, yUpDown);
				TreeNode piecesVisibilityFlagLabel = new TreeNode("Visibility event flag: ");
				thisBPiece.Nodes.Add(piecesVisibilityFlagLabel);
				TreeNode piecesVisMinLabel = new TreeNode("Vis flag minimum value: ");
				thisBPiece.Nodes.Add(piecesVisMinLabel);
				TreeNode piecesVisMaxLabel = new TreeNode("Vis flag maximum value: ");
				thisBPiece.Nodes.Add(piecesVisMaxLabel);
				// The visibility flag is edited in hex over 0..255, and the minimum and maximum
				// below over 0..15, all written back as bytes.
				NumericUpDown piecesVisFlagUpDown = new NumericUpDown();
				piecesVisFlagUpDown.Width = 40;
				piecesVisFlagUpDown.Hexadecimal = true;
				piecesVisFlagUpDown.Maximum = 255;
				piecesVisFlagUpDown.Value = p.visibilityFlag;
				piecesVisFlagUpDown.ValueChanged+=delegate {
					p.visibilityFlag = (byte) piecesVisFlagUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(piecesVisibilityFlagLabel, piecesVisFlagUpDown);
				NumericUpDown piecesvisMinUpDown = new NumericUpDown();
				piecesvisMinUpDown.Width = 40;
				piecesvisMinUpDown.Hexadecimal = true;
				piecesvisMinUpDown.Maximum = 15;
				piecesvisMinUpDown.Value = p.visMinimum;
				piecesvisMinUpDown.ValueChanged+=delegate {
					p.visMinimum = (byte) piecesvisMinUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(piecesVisMinLabel, piecesvisMinUpDown);
				NumericUpDown piecesvisMaxUpDown = new NumericUpDown();
				piecesvisMaxUpDown.Width = 40;
				piecesvisMaxUpDown.Hexadecimal = true;
				piecesvisMaxUpDown.Maximum = 15;
				piecesvisMaxUpDown.Value = p.visMaximum;
				piecesvisMaxUpDown.ValueChanged+=delegate {
					p.visMaximum = (byte) piecesvisMaxUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(piecesVisMaxLabel, piecesvisMaxUpDown);
				
				backgroundPiecesNode.Nodes.Add(thisBPiece);
				Button deleteButton = getDeleteButton();
				// Removal is by reference to the captured piece, then the tree is rebuilt so the
				// remaining pieces are renumbered.
				deleteButton.Click+=delegate {
					allmaps[mapnum].bgpieces.Remove(p);
					UpdateSelectedMap();
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
                CheckBox pieceVisibleCheckbox = new CheckBox();
                pieceVisibleCheckbox.Text = "Display";
                pieceVisibleCheckbox.Width = 80;
                pieceVisibleCheckbox.Checked = p.visible;
                // Toggling Display changes only p.visible and the preview; modified is not set,
                // unlike every other piece edit.
                pieceVisibleCheckbox.CheckedChanged += delegate {
                    p.visible = pieceVisibleCheckbox.Checked;
                    GenerateEntireMap(); DrawMap();
                };
                // The piece's own node carries both the Display checkbox and the delete button.
                customTreeView1.addControl(thisBPiece, pieceVisibleCheckbox);
				customTreeView1.addControl(thisBPiece, deleteButton);
			}
			
			// The layer 2 pieces follow the same layout as layer 1, working on fgpieces instead of
			// bgpieces.
			TreeNode foregroundPiecesNode = new TreeNode("Layer 2 map pieces:");
			Button addFPieceButton = getAddButton();
			addFPieceButton.Click+=delegate {
				fullmap.PiecePlacement newP = new fullmap.PiecePlacement();
				newP.piecenum=3;
				newP.x=0;
				newP.y=0;
				newP.visible = true;
				allmaps[mapnum].modified=true;
				allmaps[mapnum].fgpieces.Add(newP);
				UpdateSelectedMap();
				GenerateEntireMap(); DrawMap();
			};
			customTreeView1.addControl(foregroundPiecesNode, addFPieceButton);

			counter = 0;

			for (int i = 0; i < allmaps[mapnum].fgpieces.Count; ++i) {
				fullmap.PiecePlacement p = (fullmap.PiecePlacement) allmaps[mapnum].fgpieces[i];
				int index = p.piecenum + 2;
				
				// Bottom edges of layer 2 pieces continue the same maximum begun with layer 1.
				int newy = p.y + MapEditorControl.allmaps[index].height;
				if (newy > maxPanX) {
					maxPanX = newy;
				}
				
				counter++;
				TreeNode thisFPiece = new TreeNode("Foreground piece "+counter);
				TreeNode mapNumNode = new TreeNode("Map: ");
				TreeNode xNode = new TreeNode("X: ");
				TreeNode yNode = new TreeNode("Y: ");
				thisFPiece.Nodes.Add(mapNumNode);
				NumericUpDown mapNumUpDown = getMapNumUpDown(index);
				mapNumUpDown.ValueChanged+=delegate {
					// Same plus-2 mapping as on layer 1: the shown number minus 2 is stored as
					// piecenum.
					p.piecenum = (ushort) (mapNumUpDown.Value - 2);
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(mapNumNode, mapNumUpDown);
				thisFPiece.Nodes.Add(xNode);
				NumericUpDown xUpDown = getXYUpDown(p.x); 
				xUpDown.ValueChanged+=delegate {
					p.x = (byte) xUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(xNode, xUpDown);
				thisFPiece.Nodes.Add(yNode);
				NumericUpDown yUpDown = getXYUpDown(p.y);
				yUpDown.ValueChanged+=delegate {
					p.y = (byte) yUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(yNode, yUpDown);
				TreeNode piecesVisibilityFlagLabel = new TreeNode("Visibility event flag: ");
				thisFPiece.Nodes.Add(piecesVisibilityFlagLabel);
				TreeNode piecesVisMinLabel = new TreeNode("Vis flag minimum value: ");
				thisFPiece.Nodes.Add(piecesVisMinLabel);
				TreeNode piecesVisMaxLabel = new TreeNode("Vis flag maximum value: ");
				thisFPiece.Nodes.Add(piecesVisMaxLabel);
				NumericUpDown piecesVisFlagUpDown = new NumericUpDown();
				piecesVisFlagUpDown.Width = 40;
				piecesVisFlagUpDown.Hexadecimal = true;
				piecesVisFlagUpDown.Maximum = 255;
				piecesVisFlagUpDown.Value = p.visibilityFlag;
				piecesVisFlagUpDown.ValueChanged+=delegate {
					p.visibilityFlag = (byte) piecesVisFlagUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(piecesVisibilityFlagLabel, piecesVisFlagUpDown);
				NumericUpDown piecesvisMinUpDown = new NumericUpDown();
				piecesvisMinUpDown.Width = 40;
				piecesvisMinUpDown.Hexadecimal = true;
				piecesvisMinUpDown.Maximum = 15;
				piecesvisMinUpDown.Value = p.visMinimum;
				piecesvisMinUpDown.ValueChanged+=delegate {
					p.visMinimum = (byte) piecesvisMinUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(piecesVisMinLabel, piecesvisMinUpDown);
				NumericUpDown piecesvisMaxUpDown = new NumericUpDown();
				piecesvisMaxUpDown.Width = 40;
				piecesvisMaxUpDown.Hexadecimal = true;
				piecesvisMaxUpDown.Maximum = 15;
				piecesvisMaxUpDown.Value = p.visMaximum;
				piecesvisMaxUpDown.ValueChanged+=delegate {
					p.visMaximum = (byte) piecesvisMaxUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(piecesVisMaxLabel, piecesvisMaxUpDown);
				foregroundPiecesNode.Nodes.Add(thisFPiece);
				Button deleteButton = getDeleteButton();
				deleteButton.Click+=delegate {
					// Removes the captured piece from fgpieces and rebuilds the tree.
					allmaps[mapnum].fgpieces.Remove(p);
					UpdateSelectedMap();
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
                CheckBox pieceVisibleCheckbox = new CheckBox();
                pieceVisibleCheckbox.Text = "Display";
                pieceVisibleCheckbox.Checked = p.visible;
                pieceVisibleCheckbox.Width = 80;
                pieceVisibleCheckbox.CheckedChanged += delegate {
                    p.visible = pieceVisibleCheckbox.Checked;
                    GenerateEntireMap(); DrawMap();
                };
                customTreeView1.addControl(thisFPiece, pieceVisibleCheckbox);
				customTreeView1.addControl(thisFPiece, deleteButton);
			}
			// Both piece groups are attached to the map node only after their children are filled
			// in.
			mapNode.Nodes.Add(backgroundPiecesNode);
			mapNode.Nodes.Add(foregroundPiecesNode);

			TreeNode objectsNode = new TreeNode("Map objects:");
			Button addObjectButton = getAddButton();
			addObjectButton.Click+=delegate {
				// A new object starts as a visible, stationary MONSTER facing DOWN at (1,1) with
				// graphic set and event 0, and the tree is rebuilt to show it.
				fullmap.ObjectPlacement newObject = new fullmap.ObjectPlacement();
				newObject.b5 = 0; newObject.b6 = 0;
				newObject.graphicSet = 0;
				newObject.ev = 0;
				newObject.mobile = false;
				newObject.visible = true;
				newObject.objectType = fullmap.ObjectTypeEnum.MONSTER;
				newObject.direction = fullmap.DirectionEnum.DOWN;
				newObject.x = 1; newObject.y = 1;
				newObject.visible = true;
				allmaps[mapnum].objects.Add(newObject);
				allmaps[mapnum].modified = true;
				UpdateSelectedMap();
				GenerateEntireMap(); DrawMap();
			};
			customTreeView1.addControl(objectsNode, addObjectButton);
			
			counter = 0;
			for (int i = 0; i < allmaps[mapnum].objects.Count; ++i) {
				fullmap.ObjectPlacement o = (fullmap.ObjectPlacement) allmaps[mapnum].objects[i];
				counter++;
				TreeNode objNode = new TreeNode("Object "+counter);
				TreeNode xNode = new TreeNode("X: ");
				TreeNode yNode = new TreeNode("Y: ");
				TreeNode typeNode = new TreeNode("Type: "+o.objectType.typeName);
				TreeNode visFlagNode = new TreeNode("Visibility event flag: ");
				TreeNode visMinNode = new TreeNode("Vis flag minimum value: ");
				TreeNode visMaxNode = new TreeNode("Vis flag maximum value: ");
				TreeNode eventNode = new TreeNode("Event: ");
				TreeNode graphicsSetNode = new TreeNode("Graphics Set: ");
				string origBytes = "";
				// Lists originalData as unpadded hex values each followed by a space; example:
				// bytes 0x1A and 0x05 give "1A 5 ". The node is text only, with no control.
				for (int j = 0; j < o.originalData.Length; j++) {
					origBytes = origBytes+ o.originalData[j].ToString("X")+" ";
				}
				TreeNode origBytesNode = new TreeNode("Debug orig data: "+origBytes);
				TreeNode mobileNode = new TreeNode("Mobile: ");
				TreeNode directionNode = new TreeNode("Direction: ");
				objNode.Nodes.Add(xNode);
				NumericUpDown xUpDown = getXYUpDown(o.x);
                xUpDown.ValueChanged += delegate {
					int oldx = o.x;
					o.x = (byte) xUpDown.Value;
					allmaps[mapnum].modified=true;
					// Regenerates only a region 64 pixels either side of the old tile position and
					// then of the new one, so the old drawing is cleared and the new one drawn.
					// Example: moving from x 10 to 11 at y 5 regenerates x 96..224 then 112..240,
					// both over y 16..144.
					GenerateEntireMap(oldx*16-64, oldx*16+64, o.y*16-64, o.y*16 + 64);
					GenerateEntireMap(o.x*16-64, o.x*16+64, o.y*16-64, o.y*16 + 64); DrawMap();
				};
				customTreeView1.addControl(xNode, xUpDown);
				objNode.Nodes.Add(yNode);
				NumericUpDown yUpDown = getXYUpDown(o.y);
                yUpDown.ValueChanged += delegate {
					int oldy = o.y;
					o.y = (byte) yUpDown.Value;
					allmaps[mapnum].modified=true;
					// Same two-region update for a vertical move, using the old y first and the
					// new y second.
					GenerateEntireMap(o.x*16-64, o.x*16+64, oldy*16-64, oldy*16 + 64);
					GenerateEntireMap(o.x*16-64, o.x*16+64, o.y*16-64, o.y*16 + 64); DrawMap();
				};
				customTreeView1.addControl(yNode, yUpDown);
				objNode.Nodes.Add(typeNode);
				objNode.Nodes.Add(visFlagNode);
				NumericUpDown visFlagUpDown = new NumericUpDown();
				visFlagUpDown.Width = 40;
				visFlagUpDown.Hexadecimal = true;
				visFlagUpDown.Maximum = 255;
				visFlagUpDown.Value = o.visibilityFlag;
				visFlagUpDown.ValueChanged+=delegate {
					o.visibilityFlag = (byte) visFlagUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(visFlagNode, visFlagUpDown);
				objNode.Nodes.Add(visMinNode);
				NumericUpDown visMinUpDown = new NumericUpDown();
				visMinUpDown.Width = 40;
				visMinUpDown.Hexadecimal = true;
				visMinUpDown.Maximum = 15;
				visMinUpDown.Value = o.visMinimum;
				visMinUpDown.ValueChanged+=delegate {
					o.visMinimum = (byte) visMinUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(visMinNode, visMinUpDown);
				objNode.Nodes.Add(visMaxNode);
				NumericUpDown visMaxUpDown = new NumericUpDown();
				visMaxUpDown.Width = 40;
				visMaxUpDown.Hexadecimal = true;
				visMaxUpDown.Maximum = 15;
				visMaxUpDown.Value = o.visMaximum;
				visMaxUpDown.ValueChanged+=delegate {
					o.visMaximum = (byte) visMaxUpDown.Value;
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(visMaxNode, visMaxUpDown);
				objNode.Nodes.Add(eventNode);
				// Event edits set only modified and do not regenerate or redraw the map.
				NumericUpDown eventUpDown = getEventUpDown(o.ev);
				eventUpDown.ValueChanged+=delegate {
					o.ev = (short) eventUpDown.Value;
					allmaps[mapnum].modified=true;
				};
				customTreeView1.addControl(eventNode, eventUpDown);
				LinkLabel eventLink = new LinkLabel();
				eventLink.Text = "View";
				eventLink.Click+=delegate {
					// The link opens the event number currently in the up-down.
					Form1.instance.ShowEvent((int) eventUpDown.Value);
				};
				customTreeView1.addControl(eventNode, eventLink);
				objNode.Nodes.Add(graphicsSetNode);
				NumericUpDown graphicsSetUpDown = new NumericUpDown();
				graphicsSetUpDown.Width = 40;
				graphicsSetUpDown.Maximum = 127;
				graphicsSetUpDown.Hexadecimal = true;
                // Non-MONSTER objects store graphicSet 128 higher than the number shown; the
                // delegate adds the 128 back. Example: a stored 130 shows as 2, and entering 3
                // stores 131.
                if (o.objectType == fullmap.ObjectTypeEnum.MONSTER) {
                    graphicsSetUpDown.Value = o.graphicSet;
                } else {
                    graphicsSetUpDown.Value = o.graphicSet - 128;
                }
				Label enemyNameLabel = new Label();
				if (o.objectType == fullmap.ObjectTypeEnum.MONSTER) {
                    // For MONSTER objects the label text is the first argument of the first event
                    // in the entry at 2255 plus graphicSet in Form1.getAllEvents(); other types
                    // get an empty label.
                    enemyNameLabel.Text = (string)Form1.getAllEvents()[2255+o.graphicSet].getEvent(0).getArgs()[0];
				} else {
					enemyNameLabel.Text = "";
				}
				customTreeView1.addControl(graphicsSetNode, graphicsSetUpDown);
				graphicsSetUpDown.ValueChanged+=delegate {
					o.graphicSet = (short) (graphicsSetUpDown.Value + (o.objectType == fullmap.ObjectTypeEnum.MONSTER ? 0 : 128));
					if (o.objectType == fullmap.ObjectTypeEnum.MONSTER) {
						// The label is recomputed from the updated graphicSet on every change,
						// using the same lookup as at build time.
						enemyNameLabel.Text = (string)Form1.getAllEvents()[2255+o.graphicSet].getEvent(0).getArgs()[0];
					} else {
						enemyNameLabel.Text = "";
					}
					enemyNameLabel.Refresh(); allmaps[mapnum].modified=true;
                    GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(graphicsSetNode, enemyNameLabel);
				objNode.Nodes.Add(origBytesNode);
				objNode.Nodes.Add(mobileNode);
                // The Yes/No selection is seeded from o.mobile here and set again on the next
                // line; the delegate after it writes the choice back.
                ComboBox mobileCombo = getYesNoCombo(o.mobile);
				mobileCombo.SelectedItem = o.mobile? "Yes" : "No";
				mobileCombo.SelectedIndexChanged+=delegate {
					o.mobile = mobileCombo.SelectedItem == "Yes";
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(mobileNode, mobileCombo);
				objNode.Nodes.Add(directionNode);
				ComboBox directionCombo = new ComboBox();
				foreach (fullmap.DirectionEnum direnum in fullmap.DirectionEnum.values) {
					directionCombo.Items.Add(direnum.description);
				}
				// The combo index is used as the direction value in both directions, so this
				// relies on DirectionEnum.values being listed in value order starting at 0.
				directionCombo.SelectedIndex = o.direction.value;
				directionCombo.DropDownStyle = ComboBoxStyle.DropDownList;
				directionCombo.SelectedIndexChanged+=delegate {
					o.direction = fullmap.DirectionEnum.getByValue((byte) directionCombo.SelectedIndex);
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(directionNode, directionCombo);
				Button deleteButton = getDeleteButton();
				deleteButton.Click+=delegate {
					allmaps[mapnum].objects.Remove(o);
					UpdateSelectedMap();
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(objNode, deleteButton);
				objectsNode.Nodes.Add(objNode);
			}
			mapNode.Nodes.Add(objectsNode);
            getDoorTileCount(mapnum);

            TreeNode triggersNode = new TreeNode("Map triggers: ");
			Button addTriggerButton = getAddButton();
			// A new trigger starts at (1,1) with data 0; only DrawMap follows, with no
			// GenerateEntireMap.
			addTriggerButton.Click+=delegate {
                fullmap.Trigger newTrigger = new fullmap.Trigger();
				newTrigger.sourcex=1; newTrigger.sourcey=1;
				newTrigger.data=0; newTrigger.visible = true;
				allmaps[mapnum].triggers.Add(newTrigger);
				allmaps[mapnum].modified = true;
				UpdateSelectedMap();
				DrawMap();
			};
			customTreeView1.addControl(triggersNode, addTriggerButton);
			
			counter = 0;
			for (int i = 0; i < allmaps[mapnum].triggers.Count; ++i) {
                fullmap.Trigger o = (fullmap.Trigger) allmaps[mapnum].triggers[i];
				counter++;
                TreeNode objNode = new TreeNode("Trigger " + counter);
				TreeNode xNode = new TreeNode("X: ");
				// Trigger positions are whole tiles from 0 to 127, shown in decimal.
				NumericUpDown doorXUpDown = new NumericUpDown();
				doorXUpDown.Hexadecimal=false;
				doorXUpDown.Minimum=0; doorXUpDown.Maximum=127;
				doorXUpDown.Value=o.sourcex;
				doorXUpDown.ValueChanged+=delegate {
					int oldx = o.sourcex;
					o.sourcex=(int)doorXUpDown.Value;
					allmaps[mapnum].modified=true;
                    // Regenerates just the 16-pixel cell at the old position and then the new one.
                    // Example: sourcex 3 to 4 at sourcey 2 regenerates x 48..64 and then 64..80,
                    // both over y 32..48.
                    GenerateEntireMap(oldx * 16, oldx * 16 + 16, o.sourcey * 16, o.sourcey * 16 + 16);
                    GenerateEntireMap(o.sourcex * 16, o.sourcex * 16 + 16, o.sourcey * 16, o.sourcey * 16 + 16);
					DrawMap();
				};
				TreeNode yNode = new TreeNode("Y: ");
				NumericUpDown doorYUpDown = new NumericUpDown();
				doorYUpDown.Hexadecimal=false;
				doorYUpDown.Minimum=0; doorYUpDown.Maximum=127;
				doorYUpDown.Value=o.sourcey;
				doorYUpDown.ValueChanged+=delegate {
					int oldy = o.sourcey;
					o.sourcey=(int)doorYUpDown.Value;
					allmaps[mapnum].modified=true;
                    GenerateEntireMap(o.sourcex * 16, o.sourcex * 16 + 16, oldy * 16, oldy * 16 + 16);
                    GenerateEntireMap(o.sourcex * 16, o.sourcex * 16 + 16, o.sourcey * 16, o.sourcey * 16 + 16);
					DrawMap();
				};

				fullmap.TriggerTypeEnum triggerType = fullmap.TriggerTypeEnum.getByValue(o.data);
				
				ComboBox triggerTypeCombo = new ComboBox();
				triggerTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
				foreach (fullmap.TriggerTypeEnum trigEnum in fullmap.TriggerTypeEnum.values) {
					triggerTypeCombo.Items.Add(trigEnum);
				}
				triggerTypeCombo.SelectedItem = triggerType;
				// The loop index is copied into a local so the type delegate captures this
				// trigger's position in the list; that delegate finds the trigger by that position
				// rather than through o.
				int index = i;
                NumericUpDown doorValueUpDown = new NumericUpDown();
				triggerTypeCombo.SelectedIndexChanged+=delegate {
					((fullmap.Trigger) allmaps[mapnum].triggers[index]).data 
						= (ushort) ((fullmap.TriggerTypeEnum)triggerTypeCombo.SelectedItem).lowerBoundValue;
					// The value editor is enabled only when the new type spans more than one
					// value; the initial check on Maximum below gives the same result for the
					// stored type.
					doorValueUpDown.Enabled = ((fullmap.TriggerTypeEnum)triggerTypeCombo.SelectedItem).lowerBoundValue 
						!= ((fullmap.TriggerTypeEnum)triggerTypeCombo.SelectedItem).upperBoundValue;
					// Value is zeroed before the new Maximum is applied, keeping it within range;
					// the type change sets modified but does not redraw.
					doorValueUpDown.Value = 0;
					doorValueUpDown.Maximum = ((fullmap.TriggerTypeEnum)triggerTypeCombo.SelectedItem).upperBoundValue - ((fullmap.TriggerTypeEnum)triggerTypeCombo.SelectedItem).lowerBoundValue;
					allmaps[mapnum].modified=true;
				};
				
				TreeNode doorTriggerTypeNode = new TreeNode("Trigger type: ");
				
				doorValueUpDown.Hexadecimal=true;
				doorValueUpDown.Minimum=0; doorValueUpDown.Maximum=triggerType.upperBoundValue - triggerType.lowerBoundValue;
				doorValueUpDown.Enabled = doorValueUpDown.Maximum > 0;
				// Example: data 0x123 in a type starting at 0x100 shows 0x23; the ValueChanged
				// delegate rebuilds data as lower bound plus offset and sets modified only.
				doorValueUpDown.Value=o.data - triggerType.lowerBoundValue;
				doorValueUpDown.ValueChanged+=delegate {
					o.data= (ushort) (((fullmap.TriggerTypeEnum)triggerTypeCombo.SelectedItem).lowerBoundValue + (int)doorValueUpDown.Value);
					allmaps[mapnum].modified=true;
				};
				TreeNode doorValueNode = new TreeNode("Trigger value: ");
				
				objNode.Nodes.Add(xNode);
				customTreeView1.addControl(xNode, doorXUpDown);
				objNode.Nodes.Add(yNode);
				customTreeView1.addControl(yNode, doorYUpDown);
				objNode.Nodes.Add(doorTriggerTypeNode);
				customTreeView1.addControl(doorTriggerTypeNode, triggerTypeCombo);
				objNode.Nodes.Add(doorValueNode);
				customTreeView1.addControl(doorValueNode, doorValueUpDown);
				Button deleteButton = getDeleteButton();
				// Deletes the captured trigger and rebuilds the tree, renumbering the remaining
				// triggers.
				deleteButton.Click+=delegate {
					allmaps[mapnum].triggers.Remove(o);
					UpdateSelectedMap();
					allmaps[mapnum].modified = true;
					GenerateEntireMap(); DrawMap();
				};
				customTreeView1.addControl(objNode, deleteButton);
				triggersNode.Nodes.Add(objNode);
			}
			mapNode.Nodes.Add(triggersNode);
			
			// The vertical limit uses the largest bottom edge over both layers, 16 pixels per
			// tile, less the view height; somEditVScroll1 gets the matching total.
			maxvscroll = maxPanX*16 - pictureBox1Height;
            somEditVScroll1.setTotalHeight(maxPanX * 16);

			// Copies the map's tileset numbers into this control's own up-downs and checks each
			// foreground box only when that layer's offset is exactly 192.
			mapTileset16UpDown.Value = allmaps[mapnum].tileset16;
			mapTileset8UpDown.Value = allmaps[mapnum].tileset8;
			if (allmaps[mapnum].layer2offset == 192) {
				layer2ForegroundTilesCheck.Checked = true;
			} else {
				layer2ForegroundTilesCheck.Checked = false;
			}
			if (allmaps[mapnum].layer1offset == 192) {
				layer1ForegroundTilesCheck.Checked = true;
			} else {
				layer1ForegroundTilesCheck.Checked = false;
			}
			
			// The map node is expanded before being handed to the tree, so its property rows are
			// visible once the tree is shown again.
			mapNode.Expand();
			customTreeView1.addNode(mapNode);
			
			customTreeView1.Visible = true;
			} catch (Exception ex) {
				// Any exception during the build is logged with its details and not rethrown.
				LoggingServer.log("Error setting up tree view: " + ex);
			}
			// Runs whether or not the build succeeded, so the map is redrawn with the new map
			// number and zeroed scroll.
			DrawMap();
		}
		
		#endregion
	}
}
