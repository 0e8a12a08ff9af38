/*
 * Drives the ordering, payment and address pages of the running site over HTTP and checks their
 * answers against database rows, sent mail and files. Most tests start from a logged-in Site and
 * place an order through PlaceOrder, which stores a photo, sets the pidlist and numlist cookies
 * and calls BackGroundWork with type GNO. The order number, pay number and sign that GNO returns
 * then feed the later calls. BackGroundWork answers are a code, a colon and a payload whose fields
 * are split by '#' or '@@', and the tests compare them exactly. Site.Exec and Site.Scalar write or
 * read rows directly, so states such as a paid order or a wallet balance are set without going
 * through the pages.
 */
namespace XF.Tests;

public class OrderTests
{
    /// <summary>
    /// The single page behind every BackGroundWork call; the operation is chosen by its type
    /// parameter.
    /// </summary>
    const string BGW = "BackGroundWork.aspx";

    /// <summary>Places an order for a checked photo through BackGroundWork GNO, as submitorder.aspx does; answers orderno, payno.</summary>
    static async Task<string[]> PlaceOrder(Site site, string pid, int prints = 1, string total = "13")
    {
        // The photo row has to exist before GNO runs, so that GNO can find it by its id.
        Site.AddPhoto(pid);
        // GNO reads the order's photos from the pidlist cookie and each photo's print count from a
        // numlist cookie named after its id, so both cookies are set before the call.
        site.Cookie("pidlist", pid);
        site.Cookie("numlist" + pid, prints.ToString());
        // The info field joins a flag, the email, the total and a remark with '#'. OrderDetail
        // shows that the total given here is the figure LOADORDERDETAIL reports first.
        string answer = await site.Get(BGW, "type", "GNO", "paysign", "collection", "info", "1#" + site.Email + "#" + total + "#备注");
        // A successful answer starts with 1: and carries the order number, pay number and sign
        // joined by '#'. Substring(2) drops the code, so index 0 is the order number, 1 the pay
        // number and 2 the sign.
        Assert.StartsWith("1:", answer);
        return answer.Substring(2).Split('#');
    }

    [Fact]
    public async Task OrderPreviewPages()
    {
        var site = await Site.LoggedIn();
        string pid = Site.Pid();
        Site.AddPhoto(pid);
        site.Cookie("piduploadlist", pid);
        site.Cookie("pidlist", pid);
        // Three prints make the preview total 18. On confirmorder the total is 38, which is those
        // 18 plus the 20 express fee.
        site.Cookie("numlist" + pid, "3");
        string viewing = await site.Get("resultveiwing.aspx", "pid", pid);
        Assert.Contains("<span id=\"totalCalFee\">18</span>", viewing);   // 8 + (3 - 1 free) * 5
        Assert.Contains("id='" + pid + "tr'", viewing);
        string submit = await site.Get("submitorder.aspx", "paysign", "collection");
        Assert.Contains("<span id=\"handlingFee\">8</span>", submit);
        Assert.Contains("<span id=\"printFee\">5</span>", submit);
        Assert.Contains("<span id=\"expFee\">20</span>", submit);   // the default fee of the interface site's expfee.xml
        Assert.Contains("<span id=\"totalFee\">43</span>", submit);
        Assert.Contains("<span id=\"totalFee\">38</span>", await site.Get("confirmorder.aspx", "paysign", "collection"));
        // Response is used rather than Get so the redirect's Location header can be read. Without
        // paysign, submitorder.aspx redirects to choosecertificate.aspx.
        Assert.EndsWith("choosecertificate.aspx", (await site.Response("submitorder.aspx")).Headers.Location.ToString());
    }

    [Fact]
    public async Task PlaceOrder_WritesOrderAndMailsIt()
    {
        var site = await Site.LoggedIn();
        string pid = Site.Pid();
        // Two prints, so the detail row's quantity below must be 2.
        string[] o = await PlaceOrder(site, pid, 2);
        // The sign is recomputed as the MD5 of order number, pay number and the key text
        // concatenated in that order.
        Assert.Equal(Site.Md5(o[0] + o[1] + "WEB_SIDE_KEY"), o[2]);
        // A new order starts at status 0 and is tied to the session's user as well as to its order
        // and pay numbers.
        Assert.Equal("0", Site.Scalar("select order_status from x_kddd where order_number=@p0 and pay_number=@p1 and user_id=@p2", o[0], o[1], site.Uid));
        // The detail row with sertype '01' carries the print count taken from the numlist cookie.
        Assert.Equal(2, Site.Scalar("select quantity from x_ddxq where order_number=@p0 and picture_id=@p1 and sertype='01'", o[0], pid));
        // SUBMITORDEROK sends the order mail, which Site.Outbox then finds under the user's
        // address.
        Assert.Equal("1:发送成功", await site.Get(BGW, "type", "SUBMITORDEROK", "orderno", o[0]));
        Assert.Contains("您的订单" + o[0] + "已提交", Site.Outbox(site.Email));
        // With pidlist emptied, GNO has no photo to read and refuses with code 0 instead of
        // writing an order.
        site.Cookie("pidlist", "");
        Assert.Equal("0:获取图像信息出错", await site.Get(BGW, "type", "GNO", "paysign", "collection", "info", "1#a@b.cn#8#"));
    }

    [Fact]
    public async Task OrderList()
    {
        var site = await Site.LoggedIn();
        string pid = Site.Pid(), other = Site.Pid();
        Site.AddPhoto(other);
        // Before any order exists, the list answers code 2 rather than an empty table.
        Assert.Equal("2:没有订单信息", await site.Get(BGW, "type", "LOADORDERLIST", "loadsign", "01"));
        string[] o = await PlaceOrder(site, pid);
        // ADDTOORDERLIST lists the second photo without an order, so the list below holds both an
        // order link and a bare picture entry.
        Assert.Equal("1:成功", await site.Get(BGW, "type", "ADDTOORDERLIST", "pid", other));
        string list = await site.Get(BGW, "type", "LOADORDERLIST", "loadsign", "01");
        Assert.Contains("GoOrderDetail(\"" + o[0] + "\")", list);
        Assert.Contains("图像号：" + other, list);
        // For a photo that already belongs to an order, the other lookup refuses and names the id
        // after '#'.
        Assert.Equal("0:该相片已在订单列表中#" + pid, await site.Get(BGW, "type", "TXCX", "info", "other#" + pid + "#1"));
        // The order lookup with the matching email answers v:, the order number and, after @@, its
        // table row. The same lookup with a changed email gets 邮箱号错误.
        Assert.StartsWith("v:" + o[0] + "@@<tr id='" + o[0] + "tr'", await site.Get(BGW, "type", "TXCX", "info", "order#" + o[0] + "#" + site.Email));
        Assert.Equal("0:邮箱号错误", await site.Get(BGW, "type", "TXCX", "info", "order#" + o[0] + "#x" + site.Email));

        // A guest has no user, so loadsign 02 reads order numbers from the o_list cookie. A fresh
        // Site without that cookie gets code 2.
        var guest = new Site();
        guest.Cookie("o_list", o[0]);
        Assert.Contains(o[0], await guest.Get(BGW, "type", "LOADORDERLIST", "loadsign", "02"));
        Assert.Equal("2:没有订单信息", await new Site().Get(BGW, "type", "LOADORDERLIST", "loadsign", "02"));

        // The cart row is written directly, and GETSHOPPINGCARGOODSNUMBER then counts one item for
        // the user.
        Site.Exec("insert into torlatec_shoppingcar(user_id,picture_id) values(@p0,@p1)", site.Uid, pid);
        Assert.Equal("1:1", await site.Get(BGW, "type", "GETSHOPPINGCARGOODSNUMBER", "user_id", site.Uid));
        Assert.Contains("LOADORDERLIST", await site.Get("myorder.aspx"));
    }

    [Fact]
    public async Task OrderDetail()
    {
        var site = await Site.LoggedIn();
        string pid = Site.Pid();
        // The order has three prints and a claimed total of 18. LOADORDERDETAIL echoes that 18
        // first, while its fee table reports 23.
        string[] o = await PlaceOrder(site, pid, 3, "18");
        // Split on '@@', index 0 holds the code and total and index 2 the detail HTML.
        string[] detail = (await site.Get(BGW, "type", "LOADORDERDETAIL", "orderno", o[0])).Split("@@");
        Assert.Equal("1:18", detail[0]);
        Assert.Contains("<p>证件类型：居民身份证</p>", detail[2]);
        Assert.Contains("<td>8</td><td>15</td><td>3</td><td>23</td>", detail[2]);   // 8 + 3 prints * 5, no free print in this order
        // The regex captures the picture address under Site.Stubs, up to the closing quote of its
        // url attribute.
        string picture = System.Text.RegularExpressions.Regex.Match(detail[2], "url='(" + Site.Stubs + "showtemplate.aspx[^']*)'").Groups[1].Value;
        Assert.Equal(System.Net.HttpStatusCode.OK, (await site.Http.GetAsync(picture)).StatusCode);   // the interface site's picture, in the same cookie store
        // orderdetails.aspx shows the owner's email for a real order and a not-found text for an
        // unknown number such as DG0.
        Assert.Contains("<span id=\"email\">" + site.Email + "</span>", await site.Get("orderdetails.aspx", "orderno", o[0]));
        Assert.Contains("没有该订单信息", await site.Get("orderdetails.aspx", "orderno", "DG0"));
        // Another user and a guest both get the same not-found answers as an unknown order, on the
        // BackGroundWork path and on the page.
        Assert.Equal("0:没有订单信息", await (await Site.LoggedIn()).Get(BGW, "type", "LOADORDERDETAIL", "orderno", o[0]));   // another user's order
        Assert.Equal("0:没有订单信息", await new Site().Get(BGW, "type", "LOADORDERDETAIL", "orderno", o[0]));
        Assert.Contains("没有该订单信息", await new Site().Get("orderdetails.aspx", "orderno", o[0]));
    }

    [Fact]
    public async Task CancelAndDelete_FollowTheOrderStatus()
    {
        var site = await Site.LoggedIn();
        string pid = Site.Pid();
        string[] o = await PlaceOrder(site, pid);
        // A fresh unpaid order can't be deleted; it has to be cancelled with QXDD first.
        Assert.Equal("0:订单已生效，不能删除", await site.Get(BGW, "type", "DELETEORDER", "orderno", o[0]));
        var other = await Site.LoggedIn();
        // Another user's cancel is answered as if the order did not exist, and the status stays at
        // 0.
        Assert.Equal("0:订单号不存在", await other.Get(BGW, "type", "QXDD", "orderno", o[0]));   // another user's order
        Assert.Equal("0", Site.Scalar("select order_status from x_kddd where order_number=@p0", o[0]));
        Assert.Equal("1:" + o[0], await site.Get(BGW, "type", "QXDD", "orderno", o[0]));
        Assert.Equal("0:订单号不存在", await other.Get(BGW, "type", "DELETEORDER", "orderno", o[0]));
        // After the cancel, delete succeeds and marks the row with status d rather than removing
        // it.
        Assert.Equal("1:" + o[0], await site.Get(BGW, "type", "DELETEORDER", "orderno", o[0]));
        Assert.Equal("d", Site.Scalar("select order_status from x_kddd where order_number=@p0", o[0]));
        Assert.Equal("0:订单号不存在", await site.Get(BGW, "type", "QXDD", "orderno", "DG0"));

        string[] paid = await PlaceOrder(site, Site.Pid());
        // Status 1 is forced directly so that QXDD treats the order as in effect and refuses to
        // cancel it.
        Site.Exec("update x_kddd set order_status='1' where order_number=@p0", paid[0]);
        Assert.Equal("0:订单已生效，不能取消", await site.Get(BGW, "type", "QXDD", "orderno", paid[0]));
    }

    [Fact]
    public async Task PayFromTheBalance()
    {
        var site = await Site.LoggedIn();
        string pid = Site.Pid();
        string[] o = await PlaceOrder(site, pid, 1, "13");
        // ORDERLISTPAY returns the same order number, pay number and MD5 sign that GNO produced,
        // so payment can restart from the order list.
        Assert.Equal("1:" + string.Join("#", o[0], o[1], Site.Md5(o[0] + o[1] + "WEB_SIDE_KEY")), await site.Get(BGW, "type", "ORDERLISTPAY", "orderno", o[0]));
        Assert.Equal("0:订单信息读取失败", await (await Site.LoggedIn()).Get(BGW, "type", "ORDERLISTPAY", "orderno", o[0]));
        // FKQR answers 2 while the order is unpaid, and after payment 1 followed by the order
        // number and '#'.
        Assert.Equal("2:未付款", await site.Get(BGW, "type", "FKQR", "orderno", o[0]));

        // pay_result_ewallet.aspx takes the pay number first and the order number second, joined
        // by '#'.
        string ddh = o[1] + "#" + o[0];
        Assert.Contains("余额不足", await site.Get("pay_result_ewallet.aspx", "ddh", ddh));
        // The page first refuses for lack of balance, and then the balance is set to 20.
        Site.Exec("update e_user set fee=20, mercode='440100' where user_id=@p0", site.Uid);
        // A guest session is refused, and the balance is still 20 afterwards.
        Assert.Contains("订单号不存在", await new Site().Get("pay_result_ewallet.aspx", "ddh", ddh));   // not from the owner's session
        Assert.Equal(20.0, Site.Scalar("select fee from e_user where user_id=@p0", site.Uid));
        // Paying takes the 13 total from the 20 balance, leaving 7, and moves the order to status
        // 1.
        Assert.Contains("余额支付成功", await site.Get("pay_result_ewallet.aspx", "ddh", ddh));
        Assert.Equal(7.0, Site.Scalar("select fee from e_user where user_id=@p0", site.Uid));
        Assert.Equal("1", Site.Scalar("select order_status from x_kddd where order_number=@p0", o[0]));
        // Payment also queues one mail, adds the photo to the user's certificate gallery and
        // writes an agent funding record of 2.6.
        Assert.Equal(1L, Site.Scalar("select count(*) from torlatec_email_queue where order_number=@p0 and email=@p1", o[0], site.Email));
        Assert.Equal(1L, Site.Scalar("select count(*) from torlatec_certificate_photo_gallery where user_id=@p0 and picture_id=@p1", site.Uid, pid));
        Assert.Equal(2.6, Site.Scalar("select amount from torlatec_agent_funding_record where user_id=@p0", site.Uid));
        // Today's remote log is read only if it exists; no file counts as no sign error.
        string remoteLog = Path.Combine(Site.Root, "src", "Log", "remote_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
        Assert.False(File.Exists(remoteLog) && File.ReadAllText(remoteLog).Contains("签名错误"));   // SetPayStatus took the signs
        Assert.StartsWith("1:" + o[0] + "#", await site.Get(BGW, "type", "FKQR", "orderno", o[0]));
        // ELECPHOTO queues a second mail for the same order, making two.
        Assert.Equal("1:成功", await site.Get(BGW, "type", "ELECPHOTO", "orderno", o[0]));
        Assert.Equal(2L, Site.Scalar("select count(*) from torlatec_email_queue where order_number=@p0", o[0]));
        // Opening the page again still reports success, but the balance stays at 7, so the order
        // is charged only once.
        Assert.Contains("余额支付成功", await site.Get("pay_result_ewallet.aspx", "ddh", ddh));   // paid once only
        Assert.Equal(7.0, Site.Scalar("select fee from e_user where user_id=@p0", site.Uid));
        // An unknown order number after the pay number gives the generic error page.
        Assert.Contains("系统发生错误", await site.Get("pay_result_ewallet.aspx", "ddh", o[1] + "#DG0"));
    }

    [Fact]
    public async Task PayOrderPage_ParameterForms()
    {
        var site = await Site.LoggedIn();
        string[] o = await PlaceOrder(site, Site.Pid(), 1, "13");
        string gno = string.Join("#", o);   // GNO's answer, as submitorder.aspx opens it
        // With a balance of 50, the wallet view shows both the 13 total and the 50 balance. An
        // order payment leaves out the pay_c_info block, and a top-up leaves out pay_o_info.
        Site.Exec("update e_user set fee=50 where user_id=@p0", site.Uid);
        string wallet = await site.Get("payorder.aspx", "orderno", gno);
        Assert.Contains("<span id=\"totalFee\">13</span>", wallet);
        Assert.Contains("<span id=\"userFee\">50</span>", wallet);
        Assert.DoesNotContain("pay_c_info", wallet);
        // A fourth '#' field is accepted and leaves the total unchanged.
        Assert.Contains("<span id=\"totalFee\">13</span>", await site.Get("payorder.aspx", "orderno", gno + "#3"));
        // A wrong sign redirects to choosecertificate.aspx instead of showing the payment.
        Assert.EndsWith("choosecertificate.aspx", (await site.Response("payorder.aspx", "orderno", o[0] + "#" + o[1] + "#BAD")).Headers.Location.ToString());

        string recharge = (await site.Get(BGW, "type", "RECHARGE", "fee", "30")).Substring(2);   // RECHARGE's answer, as recharge.aspx opens it
        string re = await site.Get("payorder.aspx", "orderno", recharge);
        Assert.Contains("<span id=\"totalFee\">30</span>", re);
        Assert.DoesNotContain("pay_o_info", re);
        string swapped = o[0] + "#" + recharge.Split('#')[0] + "#" + o[2];   // GNO's sign with another pay number
        Assert.EndsWith("choosecertificate.aspx", (await site.Response("payorder.aspx", "orderno", swapped)).Headers.Location.ToString());
        var guest = await new Site().Response("payorder.aspx", "orderno", recharge);
        Assert.EndsWith("choosecertificate.aspx", guest.Headers.Location.ToString());   // 您尚未登录

        // An order number and P1 joined by '@' make the page create one e_pay_order row of type t
        // for that order, with a total of 2.
        string two = await site.Get("payorder.aspx", "orderno", o[0] + "@" + "P1");
        Assert.Contains("<span id=\"totalFee\">2</span>", two);
        Assert.Equal(1L, Site.Scalar("select count(*) from e_pay_order where yyid=@p0 and order_type='t' and pid='P1'", o[0]));
    }

    [Fact]
    public async Task PayByAlipay_OnlyARegisteredNotify()
    {
        var site = await Site.LoggedIn();
        string payno = (await site.Get(BGW, "type", "RECHARGE", "fee", "30")).Substring(2).Split('#')[0];
        // The notify id is fresh for each run, so the gateway registration below applies to this
        // notify alone.
        string notify = "N" + Site.Next();
        // Ordinal sorting puts the parameters in key order, the order in which the signed text is
        // joined.
        var p = new SortedDictionary<string, string>(StringComparer.Ordinal)
        {
            ["notify_id"] = notify, ["out_trade_no"] = payno, ["total_fee"] = "30", ["trade_no"] = "T" + notify, ["trade_status"] = "TRADE_SUCCESS",
        };
        string text = string.Join("&", p.Select(kv => kv.Key + "=" + kv.Value));
        // The query is the sorted pairs plus sign, which is the lowercase MD5 of the joined text
        // followed by the key text, and sign_type MD5.
        var query = p.SelectMany(kv => new[] { kv.Key, kv.Value }).Concat(new[] { "sign", Site.Md5(text + "ALIPAY_KEY").ToLower(), "sign_type", "MD5" }).ToArray();
        // A correctly signed notify is still refused until its notify_id is registered with the
        // gateway under Site.Stubs, and the pay order stays at status 0.
        Assert.Contains("支付失败：验证失败", await site.Get("pay_result_alipay.aspx", query));
        Assert.Equal("0", Site.Scalar("select status from e_pay_order where orderno=@p0", payno));

        await site.Http.GetAsync(Site.Stubs + "AlipayGateway.ashx?register=" + notify);
        var together = await Task.WhenAll(Enumerable.Range(0, 8).Select(i => new Site().Get("pay_result_alipay.aspx", query)));   // one notify delivered several times at once
        // All eight deliveries report completion, yet the balance is 30 rather than 8 × 30 = 240,
        // so the top-up is credited once.
        Assert.All(together, page => Assert.Contains("支付宝支付完成", page));
        Assert.Equal("1", Site.Scalar("select status from e_pay_order where orderno=@p0", payno));
        Assert.Equal(30.0, Site.Scalar("select fee from e_user where user_id=@p0", site.Uid));
        // With no parameters at all, the page answers 缺少参数.
        Assert.Contains("缺少参数", await site.Get("pay_result_alipay.aspx"));
    }

    [Fact]
    public async Task TopUp()
    {
        var site = await Site.LoggedIn();
        Assert.Contains("<span id=\"balance\">0</span>", await site.Get("recharge.aspx"));
        // A zero amount is refused, and so is a guest session with a valid amount.
        Assert.Equal("0:充值金额不正确", await site.Get(BGW, "type", "RECHARGE", "fee", "0"));
        Assert.Equal("0:您尚未登录", await new Site().Get(BGW, "type", "RECHARGE", "fee", "5"));
        string[] a = (await site.Get(BGW, "type", "RECHARGE", "fee", "25")).Substring(2).Split('#');
        // A top-up's sign covers only the pay number: the MD5 of that number followed by the key
        // text.
        Assert.Equal(Site.Md5(a[0] + "WEB_SIDE_KEY"), a[1]);
        // The row is stored with order_type C, the requested amount of 25 and the session's user.
        Assert.Equal("C", Site.Scalar("select order_type from e_pay_order where orderno=@p0 and amount=25 and user_id=@p1", a[0], site.Uid));
        // FKQR with optype 4 looks up a top-up pay number and answers 2 while it is unpaid.
        Assert.Equal("2:未付款", await site.Get(BGW, "type", "FKQR", "orderno", a[0], "optype", "4"));
    }

    [Fact]
    public async Task PaymentCallback()
    {
        // Callback.aspx answers success to a posted body, including each of the thirty posted at
        // once below.
        var answer = await new Site().Http.PostAsync("Callback.aspx", new StringContent("trade=1"));
        Assert.Equal("success", await answer.Content.ReadAsStringAsync());
        var many = await Task.WhenAll(Enumerable.Range(0, 30).Select(i => new Site().Http.PostAsync("Callback.aspx", new StringContent("many=" + i))));
        foreach (var one in many) Assert.Equal("success", await one.Content.ReadAsStringAsync());   // callbacks arriving together
        answer = await new Site().Http.PostAsync("Callback.aspx", new StringContent("trade=1"));
        // The last posted body, trade=1, ends the file the callback writes under the build run
        // folder, with data: before it.
        Assert.EndsWith("data:trade=1", File.ReadAllText(Path.Combine(Site.Root, "build", "run", "E:", "1.txt")));
    }

    [Fact]
    public async Task AccountHistory_ShowsAmountsAsOracle()
    {
        var site = await Site.LoggedIn();
        // Two paid rows: a 0.5 top-up of type C today and a 12.5 order payment of type p one day
        // earlier.
        Site.Exec("insert into e_pay_order(orderno,amount,amountaccept,user_id,status,order_type,ordertimeaccept) values(@p0,0.5,0.5,@p2,'1','C',now()),(@p1,12.5,12.5,@p2,'1','p',now()-interval 1 day)",
            "H" + Site.Next(), "H" + Site.Next(), site.Uid);
        // 0.5 is shown with its leading zero, and the order payment is shown negated as -12.5.
        string table = await site.Get(BGW, "type", "GETFUNDETAIL");
        Assert.Contains("<td>账户充值</td><td>0.5</td>", table);
        Assert.Contains("<td>订单支付</td><td>-12.5</td>", table);
    }

    [Fact]
    public async Task Addresses()
    {
        var site = await Site.LoggedIn();
        // With no address saved the answer is code 2, and an info with only two fields is refused
        // with 0:缺少值.
        Assert.Equal("2:没有数据", await site.Get(BGW, "type", "GETADINFO"));
        Assert.Equal("0:缺少值", await site.Get(BGW, "type", "SAVEADDRESS", "info", "a#b"));
        // SAVEADDRESS takes eight '#' fields ending in a 1. Field 8 of its answer is the new row's
        // seq_id, which later calls use.
        string first = (await site.Get(BGW, "type", "SAVEADDRESS", "info", "张三#广东省#广州市#天河路1号#510000#13800000000#a@b.cn#1")).Split('#')[8];
        string second = (await site.Get(BGW, "type", "SAVEADDRESS", "info", "李四#广西区#南宁市#民族路2号#530000#13900000000#c@d.cn#1")).Split('#')[8];
        // GETADINFO joins a row's fields with '&' and rows with '##', and the address saved last
        // is listed first.
        Assert.StartsWith("1:李四&广西区&南宁市&民族路2号&530000&13900000000&c@d.cn&1&" + second + "##张三", await site.Get(BGW, "type", "GETADINFO"));
        // SETDEFAD answers with the seq_id it set and moves the first address to the front.
        Assert.Equal("1:" + first, await site.Get(BGW, "type", "SETDEFAD", "seq_id", first));
        Assert.StartsWith("1:张三", await site.Get(BGW, "type", "GETADINFO"));
        Assert.Contains("receiverSpan" + first + "'>张三", await site.Get(BGW, "type", "CHOOSEOTHERAD"));
        // MODIFYADDRESS takes the same eight fields plus the seq_id of the row to change.
        Assert.StartsWith("1:", await site.Get(BGW, "type", "MODIFYADDRESS", "info", "王五#广东省#深圳市#南山路#518000#137#e@f.cn#1#" + first));
        // After deleting the second address, only the modified first one remains.
        Assert.Equal("1:" + second, await site.Get(BGW, "type", "DELAD", "seq_id", second));
        Assert.StartsWith("1:王五&广东省&深圳市&南山路&518000&137&e@f.cn&1&" + first, await site.Get(BGW, "type", "GETADINFO"));
        // The submit page takes its receiver from that remaining address.
        Assert.Contains("<span id='receiverSpan'>王五</span>", await Submit(site));
    }

    /// <summary>
    /// Puts one fresh photo on pidlist and opens submitorder.aspx, so the test can read the
    /// receiver the page shows.
    /// </summary>
    static async Task<string> Submit(Site site)
    {
        string pid = Site.Pid();
        Site.AddPhoto(pid);
        site.Cookie("pidlist", pid);
        return await site.Get("submitorder.aspx", "paysign", "collection");
    }

    [Fact]
    public async Task PlainPagesAndMasters()
    {
        var site = new Site();
        // Each listed page, opened by a guest, must answer 200 and contain ValidateCode.aspx.
        foreach (string page in new[] { "aboutUs", "fwxy", "helpcenter", "qt", "pszn", "register", "resetpassword1", "choosecertificate", "RegisterOk", "resetpassword", "modifyinfo" })
        {
            var answer = await site.Response(page + ".aspx");
            Assert.Equal(System.Net.HttpStatusCode.OK, answer.StatusCode);
            Assert.Contains("ValidateCode.aspx", await answer.Content.ReadAsStringAsync());
        }
        var user = await Site.LoggedIn();
        // For a logged-in user, myorder.aspx shows the order steps and the user's email in uname.
        string order = await user.Get("myorder.aspx");
        Assert.Contains("orderSteps", order);
        Assert.Contains("<span id=\"uname\">" + user.Email + "</span>", order);
    }
}
