// The functions that the site's C# code writes into its pages (menus, confirmations, device
// commands, running jobs, job output, variables, date range).

// ---- Menus (MenuUtils) ----
function submenu_onmouseover(item, menu) { var m = document.getElementById(menu); if (m) m.style.visibility = "visible"; }
function submenu_onmouseout(item, menu) { var m = document.getElementById(menu); if (m) m.style.visibility = "hidden"; }
function menu_onmouseover(item) { item.style.backgroundColor = "#c0c0d8"; }
function menu_onmouseout(item) { item.style.backgroundColor = ""; }

function menu_onclick(item, link, target) {
	if (window.Grid_hidePopMenu) Grid_hidePopMenu();
	if (link == null || link == "")
		return;
	if (link.indexOf("javascript:") == 0) {
		eval(link.substring(11));
		return;
	}
	var frame = target ? (window.frames[target] || window.top.frames[target]) : null;
	if (frame)
		frame.location.href = link;
	else
		window.location.href = link;
}

function mainFrame() { return window.top.frames["main_frame"] || window; }

// ---- Confirmations ----
function cancelClick() { if (window.event) window.event.preventDefault(); return false; }
function onConfirmDelete() { if (!confirm("Are you sure you want to delete this item?")) return cancelClick(); return true; }
function OnDeleteAll() { if (!confirm("Delete all the jobs found that are not running?")) return cancelClick(); return true; }

// ---- Device commands (DevicesListControl's popup menu, SetDeviceList) ----
function selectedDevices(gridId) {
	var names = Grid_getSelectedNames(gridId);
	if (names.length == 0)
		alert("Please select one or more devices first.");
	return names.join(",");
}

// The page that TaskControl and RunDeviceExternalCommand go back to when done.
function doneUrl() { return encodeURIComponent(location.pathname + location.search); }

function onManage(gridId, manage) {
	var devices = selectedDevices(gridId);
	if (devices != "")
		location.href = "TaskControl.aspx?manage=" + manage + "&devices=" + encodeURIComponent(devices) +
			"&onStatusChange=showStatus&onDone=" + doneUrl();
}
function onTakeControl(gridId) { onManage(gridId, 1); }
function onReleaseControl(gridId) { onManage(gridId, 0); }

function onRunJob(gridId) {
	var devices = selectedDevices(gridId);
	if (devices != "")
		location.href = "StartJobWizard.aspx?devices=" + encodeURIComponent(devices);
}

function onExternalCommand(gridId, command) {
	var devices = selectedDevices(gridId);
	if (devices != "")
		location.href = "RunDeviceExternalCommand.aspx?command=" + command + "&devices=" + encodeURIComponent(devices) + "&onDone=" + doneUrl();
}

function postTo(url, fields) {
	var form = document.createElement("form");
	form.method = "post";
	form.action = url;
	for (var name in fields) {
		var input = document.createElement("input");
		input.type = "hidden";
		input.name = name;
		input.value = fields[name];
		form.appendChild(input);
	}
	document.body.appendChild(form);
	form.submit();
}

function onAddToSet(gridId, set) {
	var devices = selectedDevices(gridId);
	if (devices != "")
		postTo("SetDeviceList.aspx?set=" + set, { "__EVENTTARGET": "", "btnAddDevices": "", "addDevices": devices });
}

function onProperties(gridId) {
	var names = Grid_getSelectedNames(gridId);
	if (names.length == 0)
		alert("Please select a device first.");
	else
		location.href = "DeviceDetails.aspx?device=" + encodeURIComponent(names[0]);
}

function confirmDevices(gridId, question) {
	if (Grid_getSelectedNames(gridId).length == 0) {
		alert("Please select one or more devices first.");
		return cancelClick();
	}
	if (!confirm(question)) return cancelClick();
	return true;
}
function onDeleteDevice(gridId) { return confirmDevices(gridId, "Delete the selected devices?"); }
function onRemoveDevice(gridId) { return confirmDevices(gridId, "Remove the selected devices from this set?"); }

// SetDeviceList: SelectDeviceDialog's OK hands the names back here.
function addDevicesToSet(names) {
	document.getElementById("addDevices").value = names;
	document.getElementById("btnAddDevices").click();
}

function showCreateDeviceDialog(name) { mainFrame().location.href = "DeviceDetails.aspx?new=1"; }
function openDialog(url) { window.open(url, "_blank", "width=640,height=520,resizable=yes,scrollbars=yes"); }

// ---- TaskControl and RunDeviceExternalCommand ----
function writeLine(html, color) {
	var div = document.createElement("div");
	if (color) div.style.color = color;
	div.innerHTML = html;
	(document.getElementById("messages") || document.body).appendChild(div);
}
function showMessage(text) { writeLine(text.replace(/</g, "&lt;")); }
function showStatus(name, control, state) { writeLine(name + ": " + (control == "True" ? "managed" : "not managed") + ", " + state); }
function showError(html) { writeLine(html, "red"); }
// A client command is shown for the user to copy and run; the page goes on once it is closed.
function runCommand(command) { showMessage("Run this command: " + command); prompt("Run this command:", command); }

// ---- Sets ----
function onSetNameChange(name) {
	window.top.location.href = "default.aspx?frame=" + encodeURIComponent("SetDetails.aspx?set=" + encodeURIComponent(name));
}

// ---- Home page: running jobs ----
var lastJobHash = null;
function setJobHash(hash, runningHash, running) {
	var h = hash + "," + runningHash + "," + running;
	if (lastJobHash != null && h != lastJobHash)
		window.frames["running_jobs"].location.reload();
	lastJobHash = h;
}

function onExpand(set) {
	var field = document.forms[0].elements["expand"];
	var tag = "|" + set + "|";
	field.value = field.value.indexOf(tag) >= 0 ? field.value.replace(tag, "") : field.value + tag;
	document.forms[0].submit();
}

function OnPosition(labelId, cellId) { var c = document.getElementById(cellId); if (c) c.style.position = "relative"; }
function fnUpdateBar(barId, labelId, step) { }

// ---- Job detail ----
function ShowOutput(id) { window.frames["child_output"].location.href = "joboutput.aspx?id=" + id; }

// ---- CollapsableSection ----
function Section_Init(id) { }
function Section_Toggle(target) {
	var t = document.getElementById(target);
	if (t) t.style.display = t.style.display == "none" ? "" : "none";
}

// ---- PopupList ----
function PopupList_Show(id, show) { document.getElementById(id).style.display = show ? "" : "none"; }

// ---- VariablesControl ----
function OnVariableNameChange(id) {
	var name = document.getElementById(id + "_txtName");
	var button = document.getElementById(id + "_btnAddVariable");
	if (name && button) button.disabled = name.value == "";
}
function OnVariableSelect(id, rowId) {
	var row = document.getElementById(rowId);
	document.getElementById(id + "_txtName").value = row.cells[1].innerText;
	var value = row.cells[2].innerText;
	document.getElementById(id + "_txtValue").value = value == "********" ? "" : value;
	OnVariableNameChange(id);
}

// ---- DateRangeControl: the start and end boxes are for an explicit range ----
function OnDateChange(id) {
	var range = document.getElementById(id + "_lstDateRange").selectedIndex == 5;
	document.getElementById(id + "_txtStartTime").disabled = !range;
	document.getElementById(id + "_txtEndTime").disabled = !range;
}
