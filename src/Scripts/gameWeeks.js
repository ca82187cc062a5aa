// The season picker and the game weeks grid of the home page; the grid may be loaded later by Ajax,
// so every handler is bound to the document.
(function () {
    var editing = null, home = '/Home/';

    function showError(text) {
        document.querySelector('.error').textContent = text;
    }

    function post(url, form) {
        showError('');
        return fetch(url, { method: 'POST', body: form, headers: { 'X-Requested-With': 'XMLHttpRequest' } })
            .then(function (response) {
                if (!response.ok) throw new Error(url + ' answered ' + response.status + ' ' + response.statusText);
                return response;
            });
    }

    function date(json) {
        return new Date(+/-?\d+/.exec(json)[0]);
    }

    function pad(n) {
        return (n < 10 ? '0' : '') + n;
    }

    function redraw(grid, result) {
        cancel();
        var template = grid.querySelector('tbody tr[hidden]');
        var days = grid.querySelector('.editor select').options;
        grid.querySelectorAll('tbody tr:not([hidden])').forEach(function (row) { row.remove(); });
        result.data.forEach(function (week) {
            var row = template.cloneNode(true), sunday = date(week.GameWeekSunday), start = date(week.GameStartTimeET);
            row.hidden = false;
            row.setAttribute('data-id', week.GameWeekId);
            [week.WeekNumber,
             sunday.getFullYear() + '-' + pad(sunday.getMonth() + 1) + '-' + pad(sunday.getDate()),
             days[week.DaysFirstGamePriorToSunday].text,
             pad(start.getHours()) + ':' + pad(start.getMinutes())].forEach(function (text, i) { row.cells[i].textContent = text; });
            template.parentNode.appendChild(row);
        });
        grid.querySelector('.total').textContent = result.total;
    }

    function send(grid, url, form) {
        return post(url, form).then(function (response) { return response.json(); })
            .then(function (result) { redraw(grid, result); })
            .catch(function (error) { showError(error.message); });
    }

    function cancel() {
        if (!editing) return;
        editing.editor.remove();
        if (editing.id) {
            editing.cells.forEach(function (html, i) { editing.row.cells[i].innerHTML = html; });
        } else if (editing.row) {
            editing.row.remove();
        }
        editing = null;
    }

    // Opens the editor of the mode that the grid was drawn with, for a row or, with none, a new week.
    function edit(grid, row) {
        cancel();
        var editor = grid.querySelector('.editor').cloneNode(true), mode = grid.getAttribute('data-mode');
        var inputs = editor.querySelectorAll('input, select'), tbody = grid.querySelector('tbody');
        editing = { grid: grid, row: row, id: row && row.getAttribute('data-id'), editor: editor, inputs: inputs };
        editor.hidden = false;
        editor.querySelector(editing.id ? '.Insert' : '.Update').remove();
        if (row) {
            editing.cells = Array.prototype.map.call(row.cells, function (cell) { return cell.innerHTML; });
            inputs[0].value = row.cells[0].textContent;
            inputs[1].value = row.cells[1].textContent;
            inputs[2].selectedIndex = Array.prototype.findIndex.call(inputs[2].options, function (o) { return o.text === row.cells[2].textContent; });
            inputs[3].value = row.cells[3].textContent;
        }
        if (mode === 'InLine') {
            if (!row) {
                row = editing.row = tbody.insertRow(1);
                for (var i = 0; i < 5; i++) row.insertCell();
            }
            inputs.forEach(function (input, i) { row.cells[i].innerHTML = ''; row.cells[i].appendChild(input); });
            row.cells[4].innerHTML = '';
            row.cells[4].appendChild(editor);
            editor.querySelectorAll('label').forEach(function (label) { label.remove(); });
        } else if (mode === 'InForm') {
            editing.editor = tbody.insertRow(row ? row.sectionRowIndex + 1 : 1);
            var cell = editing.editor.insertCell();
            cell.colSpan = 5;
            cell.appendChild(editor);
        } else {
            editor.className = 'popup';
            document.body.appendChild(editor);
        }
    }

    function save() {
        var form = new URLSearchParams(), grid = editing.grid;
        editing.inputs.forEach(function (input) { form.append(input.name, input.value); });
        form.set('GameStartTimeET', form.get('GameWeekSunday') + ' ' + form.get('GameStartTimeET'));
        send(grid, home + (editing.id ? '_SaveAjax/' + editing.id : '_InsertAjax?seasonId=' + grid.getAttribute('data-season')), form);
    }

    document.addEventListener('click', function (e) {
        var button = e.target.closest('button');
        var grid = button && button.closest('.grid');
        var row = button && button.closest('tr'), action = button && button.classList[0];
        if (button && button.closest('.editor, .popup')) {
            if (action === 'Cancel') cancel(); else save();
        } else if (!grid) {
            return;
        } else if (action === 'Insert') {
            edit(grid, null);
        } else if (action === 'Refresh') {
            var first = grid.querySelector('tbody tr[data-id]');
            if (first) send(grid, home + '_SelectAjax/' + first.getAttribute('data-id'));
        } else if (action === 'Edit') {
            edit(grid, row);
        } else if (action === 'Delete' && confirm('Delete this game week?')) {
            send(grid, home + '_DeleteAjax/' + row.getAttribute('data-id'));
        }
    });

    var picker = document.getElementById('seasonPicker');
    picker.addEventListener('input', function () {
        var form = new URLSearchParams();
        form.append('text', picker.value);
        post(home + '_AjaxSeasonsLoading', form).then(function (response) { return response.json(); }).then(function (seasons) {
            var list = document.getElementById('seasons');
            list.innerHTML = '';
            seasons.forEach(function (season) {
                list.appendChild(new Option(season.Text, season.Text));
                if (season.Text === picker.value) {
                    post(home + 'SeasonGameWeeks?seasonId=' + season.Value).then(function (response) { return response.text(); })
                        .then(function (html) { cancel(); document.getElementById('gameWeeks').innerHTML = html; });
                }
            });
        }).catch(function (error) { showError(error.message); });
    });
})();
