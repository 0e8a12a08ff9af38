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
function show(id, html) { document.getElementById(id).innerHTML = html; }
function message(r) { return r.substring(r.indexOf(':') + 1); }
function answer(id) { return function (r) { show(id, message(r)); }; }
function hash(id) { return md5(val(id)).toUpperCase(); }
function reload() { location.reload(); }
function login() {
    call('RespondRequest', { type: 'YHDL', account: val('account'), pwd: hash('pwd'), verifyCode: val('verifyCode') },
        function (r) { if (r.charAt(0) == '1') reload(); else show('loginMsg', message(r)); });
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
