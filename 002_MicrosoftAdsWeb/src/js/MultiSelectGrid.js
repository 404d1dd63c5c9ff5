// Row selection for the grids that Utils.InitMultiSelectGrid sets up: a click checks a row's
// chkBox, a right-click shows the grid's popup menu.

// gridId is the grid's UniqueID, or that of the DevicesListControl holding it.
function Grid_table(gridId) {
	var id = gridId.replace(/[$:]/g, "_");
	return document.getElementById(id) || document.getElementById(id + "_DeviceGrid");
}

function Grid_rowBox(row) {
	var boxes = row.getElementsByTagName("input");
	for (var i = 0; i < boxes.length; i++)
		if (boxes[i].type == "checkbox") return boxes[i];
	return null;
}

function Grid_mark(row, on) {
	var box = Grid_rowBox(row);
	if (box) box.checked = on;
	row.style.fontWeight = on ? "bold" : "";
}

function Grid_rows(gridId) {
	var rows = [], table = Grid_table(gridId);
	for (var i = 0; table && i < table.rows.length; i++)
		if (Grid_rowBox(table.rows[i])) rows.push(table.rows[i]);
	return rows;
}

function Grid_select(gridId, rowId, single) {
	var row = document.getElementById(rowId) || window.event.currentTarget;
	var box = Grid_rowBox(row);
	var target = window.event ? window.event.target : null;
	// A click toggles the row; the second click of a double-click leaves it selected.
	var on = (window.event && window.event.detail > 1) || (target == box ? box.checked : !(box && box.checked));
	if (single || Grid_table(gridId).getAttribute("SingleSelect") == "true") {
		var rows = Grid_rows(gridId);
		for (var i = 0; i < rows.length; i++) Grid_mark(rows[i], false);
	}
	Grid_mark(row, on);
}

function Grid_onClick(gridId, rowId) { Grid_select(gridId, rowId, false); }
function Grid_onSingleClick(gridId, rowId) { Grid_select(gridId, rowId, true); }

function Grid_onKeyDown(gridId) {
	var e = window.event;
	if (e && e.ctrlKey && (e.key == "a" || e.key == "A")) {
		var rows = Grid_rows(gridId);
		for (var i = 0; i < rows.length; i++) Grid_mark(rows[i], true);
		e.preventDefault();
	}
}

function Grid_getSelectedNames(gridId) {
	var names = [], rows = Grid_rows(gridId);
	for (var i = 0; i < rows.length; i++) {
		if (!Grid_rowBox(rows[i]).checked) continue;
		var spans = rows[i].getElementsByTagName("span");
		for (var j = 0; j < spans.length; j++)
			if (/lblName$/.test(spans[j].id)) names.push(spans[j].innerText);
	}
	return names;
}

function Grid_displayPopMenu(menu) {
	var m = document.getElementById(menu), e = window.event;
	if (!m) return;
	m.style.left = (e.pageX) + "px";
	m.style.top = (e.pageY) + "px";
	m.style.visibility = "visible";
	setTimeout(function () { document.addEventListener("click", Grid_hidePopMenu, { once: true }); }, 0);
}

function Grid_hidePopMenu() {
	var menus = document.querySelectorAll ? document.querySelectorAll("div.popup_menu") : [];
	for (var i = 0; i < menus.length; i++) menus[i].style.visibility = "hidden";
}
