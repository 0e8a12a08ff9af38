// Calls BackGroundWork.aspx or RespondRequest.aspx and hands on their "code:message" answer.
function call(handler, params, done) {
    var q = [];
    for (var k in params) q.push(k + '=' + encodeURIComponent(params[k]));
    var x = new XMLHttpRequest();
    x.open('GET', handler + '.aspx?' + q.join('&'));
    x.onload = function () { done(x.responseText); };
    x.send();
}
function val(id) { return document.getElementById(id).value; }
// The order tables keep a picture's address in its img's url, for the script to load.
function loadPictures(el) { el.querySelectorAll('img[url]').forEach(function (i) { if (!i.getAttribute('src')) i.src = i.getAttribute('url'); }); }
function show(id, html) { var el = document.getElementById(id); el.innerHTML = html; loadPictures(el); }
document.addEventListener('DOMContentLoaded', function () { loadPictures(document); });
function message(r) { return r.substring(r.indexOf(':') + 1); }
function answer(id) { return function (r) { show(id, message(r)); }; }
function hash(id) { return md5(val(id)).toUpperCase(); }
function reload() { location.reload(); }
function login() {
    call('RespondRequest', { type: 'YHDL', account: val('account'), pwd: hash('pwd'), verifyCode: val('verifyCode') },
        function (r) { if (r.charAt(0) == '1') reload(); else { show('loginMsg', message(r)); newCode(document.getElementById('verifyImg')); } });
    return false;
}
function logout() { call('BackGroundWork', { type: 'LOGOUT' }, function () { location = 'choosecertificate.aspx'; }); }
function newCode(img) { img.src = 'ValidateCode.aspx?' + Math.random(); }
// The links in the order tables that BackGroundWork.aspx writes.
function gettitle(n, i) { for (var k = 1; k <= n; k++) document.getElementById('page' + k).style.display = k == i ? 'block' : 'none'; }
function GoOrderDetail(o) { location = 'orderdetails.aspx?orderno=' + encodeURIComponent(o); }
function PayOrder(o) {
    call('BackGroundWork', { type: 'ORDERLISTPAY', orderno: o },
        function (r) { if (r.charAt(0) == '1') location = 'payorder.aspx?orderno=' + encodeURIComponent(message(r)); else alert(message(r)); });
}
function PayOrderQuestion(o) { PayOrder(o); }
function CancelOrder(o) { call('BackGroundWork', { type: 'QXDD', orderno: o }, function (r) { alert(message(r)); reload(); }); }
function DelOrder(o) { call('BackGroundWork', { type: 'DELETEORDER', orderno: o }, function (r) { alert(message(r)); reload(); }); }
// Lists in cookies are comma-separated and URL-encoded, as the site reads them: the guest's orders o_list, and
// the photos of an order (PrivateFun.LoadPicCookies): piduploadlist (the photos shown on resultveiwing.aspx),
// pidlist (the photos chosen for the order), and numlist<pid> (the number of prints).
function getCookie(name) { var m = document.cookie.match(new RegExp('(?:^|; )' + name + '=([^;]*)')); return m ? decodeURIComponent(m[1]) : ''; }
function setCookie(name, value) { document.cookie = name + '=' + encodeURIComponent(value) + '; path=/'; }
function cookieList(name) { return getCookie(name) ? getCookie(name).split(',') : []; }
function addToCookie(name, item) { var l = cookieList(name); if (l.indexOf(item) < 0) l.push(item); setCookie(name, l.join(',')); }
function removeFromCookie(name, item) { setCookie(name, cookieList(name).filter(function (p) { return p != item; }).join(',')); }
function prints(pid) { return parseInt(getCookie('numlist' + pid), 10) || 0; }
// The rows of resultveiwing.aspx and submitorder.aspx.
function SelectGoods(pid) { (document.getElementById(pid + 's_com').checked ? addToCookie : removeFromCookie)('pidlist', pid); }
function PrintChecked(box, pid) {
    if (pid === undefined) { pid = box; box = document.getElementById('cb' + pid); }
    if (box.checked) setCookie('numlist' + pid, 1); else document.cookie = 'numlist' + pid + '=; path=/; max-age=0';
    reload();
}
function AddNum(pid) { setCookie('numlist' + pid, prints(pid) + 1); reload(); }
function ReduceNum(pid) { setCookie('numlist' + pid, Math.max(prints(pid) - 1, 0)); reload(); }
function DelOrderInfo(pid) { removeFromCookie('piduploadlist', pid); removeFromCookie('pidlist', pid); reload(); }
function showPictureView(pid, vcode, type) {
    window.open(interfacePath + (type == 'hz' ? 'huizhithumbnail.aspx' : 'showtemplate.aspx') + '?pid=' + pid + '&vcode=' + vcode + '&width=750&height=500');
}
function showPicTip(pid, el) {
    var tip = document.getElementById('picTip') || document.body.appendChild(document.createElement('img')), r = el.getBoundingClientRect();
    tip.id = 'picTip'; tip.alt = pid; tip.src = el.getAttribute('url');
    tip.style.cssText = 'position:absolute;left:' + (r.right + scrollX + 10) + 'px;top:' + (r.top + scrollY) + 'px';
}
function hidePicTip() { var tip = document.getElementById('picTip'); if (tip) tip.style.display = 'none'; }
// The order tables of BackGroundWork LOADORDERLIST and LOADORDERDETAIL: each photo's box has the id <pid>cb.
function CheckAll() { var all = document.getElementById('c_all').checked; document.querySelectorAll('input[id$="cb"]').forEach(function (b) { b.checked = all; }); }
function BatchPrint() {
    var pids = [];
    document.querySelectorAll('input[id$="cb"]:checked').forEach(function (b) { pids.push(b.id.slice(0, -2)); });
    if (pids.length == 0) { alert('请选择要冲印的相片'); return; }
    setCookie('pidlist', pids.join(','));
    location = 'confirmorder.aspx?paysign=only_print';
}
function PayDealingFee(orderno, pid) { location = 'payorder.aspx?orderno=' + encodeURIComponent(orderno + '@' + pid); }
function showhuizhi(url) { window.open(url); }
// The other addresses of BackGroundWork CHOOSEOTHERAD, shown on submitorder.aspx: a choice fills in its form.
function OtherGroupCheck(seq) {
    ['receiver', 'phone', 'province', 'address', 'postcode'].forEach(function (f, i) {
        document.getElementById(['soReceiver', 'soPhone', 'soArea', 'soAddress', 'soPostcode'][i]).value = document.getElementById(f + 'Span' + seq).innerText;
    });
}
function Confirm() { show('otherAd', ''); }
