// 后台公用脚本

// 链接占位，不做任何事
function tGoto() {
}

// 在本框架内打开网址
function tRedirect(url) {
    window.location.href = url;
}

// 在框架页的 divMain 中打开网址
function tChoose(el, url) {
    var w = window;
    while (!w.document.getElementById('divMain') && w.parent && w.parent != w) {
        w = w.parent;
    }
    var f = w.document.getElementById('divMain');
    if (f) {
        f.src = url;
    } else {
        window.location.href = url;
    }
}

// 本页所有复选框
function getBoxes() {
    var list = [];
    var els = document.getElementsByTagName('input');
    for (var i = 0; i < els.length; i++) {
        if (els[i].type == 'checkbox') {
            list[list.length] = els[i];
        }
    }
    return list;
}

// 表头复选框：全选/不选
function selectAll(box) {
    var els = box.form ? box.form.elements : getBoxes();
    for (var i = 0; i < els.length; i++) {
        if (els[i].type == 'checkbox') {
            els[i].checked = box.checked;
        }
    }
}

// 全选
function selectAll1() {
    var els = getBoxes();
    for (var i = 0; i < els.length; i++) {
        els[i].checked = true;
    }
}

// 全不选
function selectAll2() {
    var els = getBoxes();
    for (var i = 0; i < els.length; i++) {
        els[i].checked = false;
    }
}

// 反选(只反选有名称的行复选框)
function selectAll3() {
    var els = getBoxes();
    for (var i = 0; i < els.length; i++) {
        if (els[i].name) {
            els[i].checked = !els[i].checked;
        }
    }
    chkRow(null);
}

// 行复选框：所有行都选中时表头复选框也选中
function chkRow(box) {
    var els = getBoxes();
    var all = true;
    var n = 0;
    var i;
    for (i = 0; i < els.length; i++) {
        if (els[i].name) {
            n++;
            if (!els[i].checked) {
                all = false;
            }
        }
    }
    if (n == 0) {
        all = false;
    }
    for (i = 0; i < els.length; i++) {
        if (!els[i].name) {
            els[i].checked = all;
        }
    }
}

// 点击单元格：选中/不选该行编号为 id 的复选框
function td_chkRow(td, id) {
    var row = td.parentNode;
    var els = row.getElementsByTagName('input');
    for (var i = 0; i < els.length; i++) {
        if (els[i].type == 'checkbox' && els[i].value == id) {
            els[i].checked = !els[i].checked;
            chkRow(els[i]);
        }
    }
}

// 请求后台安全验证页 page：应答正是 codes 中的一个代码时整个窗口回到登录页，否则接着做 next
function tSecurity(page, query, codes, next) {
    var x = new XMLHttpRequest();
    x.onreadystatechange = function () {
        if (x.readyState != 4) {
            return;
        }
        if (codes && codes.test(x.responseText.replace(/^\s+|\s+$/g, ''))) {
            top.location.href = '/admin/Default.aspx';
        } else if (next) {
            next();
        }
    };
    x.open('GET', '/admin/' + page + '?id=' + new Date().getTime() + query, true);
    x.send(null);
}

// 只允许在框架页中打开：本页载入时把顶层窗口的网址交给 SecurityURL 检查
(function () {
    var url = '';
    try {
        url = top.location.href;
    } catch (e) {
    }
    tSecurity('SecurityURL.aspx', '&sUrl=' + encodeURIComponent(url), /^3000[12]$/);
})();
