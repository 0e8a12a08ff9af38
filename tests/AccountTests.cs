/*
 * Runs end-to-end tests of the site's account features over HTTP. Each test drives
 * RespondRequest.aspx or BackGroundWork.aspx with a type field and compares the whole
 * "code:message" answer. It then checks the effect in the database through Site.Scalar, or in the
 * outbox through Site.Outbox, where mail and text messages land. Tests that need a user start from
 * Site.LoggedIn and use its Email, Uid and Password; others seed rows with Site.Exec. The tokens
 * the site expects are rebuilt here as MD5 of an id or address joined with Site.RespondKey, often
 * followed by Site.Today, so these tests also pin down how the site signs its links.
 */
namespace XF.Tests;

public class AccountTests
{
    const string RR = "RespondRequest.aspx";
    const string BGW = "BackGroundWork.aspx";

    [Fact]
    public async Task Handlers_AnswerCodeAndMessage()
    {
        var site = new Site();
        // Answers are compared in full, so a change of wording in any message breaks these
        // assertions.
        Assert.Equal("0:没有选择参数类型", await site.Get(BGW));
        Assert.Equal("0:参数类型不正确", await site.Get(BGW, "type", "NOSUCH"));
        Assert.Equal("0:没有选择参数类型", await site.Get(RR));
    }

    [Fact]
    public async Task EmailRegistration_CaptchaActivationAndResends()
    {
        var site = new Site();
        string email = "r" + Site.Next() + "@test.cn";
        // This session never fetched ValidateCode.aspx, so it holds no captcha and any verifyCode
        // is refused.
        Assert.Equal("0:验证码输入不正确，请重新输入！", await site.Get(RR, "type", "YXZC", "account", email, "pwd", "ABC", "verifyCode", "1234"));

        // A user as YXZC leaves it: not yet active.
        string uid = "9" + Site.Next();
        Site.Exec("insert into e_user(user_id,user_pwd,email,soft_type) values(@p0,'X',@p1,'EXT')", uid, email);
        // The registration token is MD5 of uid, RespondKey and today's date. A run that crosses
        // midnight between the calls would compute a different day's token.
        string token = Site.Md5(uid + Site.RespondKey + Site.Today);
        Assert.Contains(email, await site.Get("RegisterOk.aspx", "uid", uid, "account", email, "token", token));
        // CFYJ resends the registration mail, and the mailed activation link carries this same
        // dated token.
        Assert.StartsWith("1:", await site.Get(RR, "type", "CFYJ", "token", token, "uid", uid, "account", email));
        Assert.Contains("registerActivity.aspx?uid=" + uid + "&token=" + token, Site.Outbox(email));
        Assert.Equal("0:发送邮件失败！数据校验失败", await site.Get(RR, "type", "CFYJ", "token", "BAD", "uid", uid, "account", email));
        // CFJHYJ is checked against a verify value with no date part: MD5 of uid and RespondKey
        // only.
        Assert.StartsWith("1:", await site.Get(RR, "type", "CFJHYJ", "verify", Site.Md5(uid + Site.RespondKey), "uid", uid));

        string link = System.Text.RegularExpressions.Regex.Match(Site.Outbox(email), "href='([^']+)'").Groups[1].Value;
        string activation = await site.Http.GetStringAsync(link);   // the mailed activation link
        Assert.Contains("&error=" + Site.Md5("0result@token.verifyfail"), activation);
        Assert.Equal("1", Site.Scalar("select status from e_user where user_id=@p0", uid));
        Assert.Contains("帐号激活成功", await site.Get("registerActivity.aspx", "uid", uid, "error", Site.Md5("0result@token.verifyfail")));
        Assert.DoesNotContain(token, await site.Get("registerActivity.aspx", "uid", uid, "token", "BAD"));   // a wrong token is not answered with the right one
    }

    [Fact]
    public async Task PhoneRegistration_TextsCodeOncePerMinute()
    {
        var site = new Site();
        string phone = Site.Phone();
        Assert.Equal("1:发送成功", await site.Get(RR, "type", "FSDX", "phone", phone, "requestType", "1"));
        // FSDX stores the texted code in ph_vercode.reg_code for the phone, so the test reads it
        // back instead of parsing the message.
        string code = (string)Site.Scalar("select reg_code from ph_vercode where phone=@p0", phone);
        Assert.Matches("^[0-9]{4}$", code);
        Assert.Contains("验证码为：" + code, Site.Outbox(phone));
        // A second FSDX for the same phone right after the first is refused.
        Assert.Equal("0:请不要多次请求发送手机验证码", await site.Get(RR, "type", "FSDX", "phone", phone, "requestType", "1"));
        Assert.Equal("0:无效的请求类型", await site.Get(RR, "type", "FSDX", "phone", phone, "requestType", "9"));

        // With a wrong phone code the phone check fails even though the captcha is also wrong.
        // With the right code it is the captcha "1" that fails, so the phone code is checked
        // first.
        Assert.Equal("0:手机验证码错误。", await site.Get(RR, "type", "SJZC", "token", "x" + code, "yzm", "1", "phone", phone, "pwd", "P"));
        Assert.Equal("0:验证码输入不正确，请重新输入！", await site.Get(RR, "type", "SJZC", "token", code, "yzm", "1", "phone", phone, "pwd", "P"));

        Site.Exec("insert into e_user(user_id,phone,status) values(@p0,@p1,'1')", "8" + Site.Next(), phone);
        // This answer comes although the same phone was texted moments ago, so the
        // already-registered check runs ahead of the resend limit.
        Assert.Equal("0:帐号已经被注册", await site.Get(RR, "type", "FSDX", "phone", phone, "requestType", "1"));
    }

    [Fact]
    public async Task QuickEmailAccount_LogsInAndMailsPassword()
    {
        var site = await Site.LoggedIn();
        // The quick account's password is six digits. Below, e_user holds it as Site.Md5 of that
        // text, not the text itself.
        Assert.Matches("^[0-9]{6}$", site.Password);
        Assert.Contains("密码：" + site.Password, Site.Outbox(site.Email));
        Assert.Equal(Site.Md5(site.Password), Site.Scalar("select user_pwd from e_user where user_id=@p0", site.Uid));
        Assert.Contains(site.Email, await site.Get("myorder.aspx"));
        // Answer 3 means the address belongs to an existing account.
        Assert.Equal("3:检测成功", await new Site().Get(BGW, "type", "EMAILREGIST", "email", site.Email));

        string uid = "8" + Site.Next(), email = "e" + uid + "@test.cn";   // a user with no e-mail yet gets this one
        Site.Exec("insert into e_user(user_id,status) values(@p0,'1')", uid);
        // Answer 1 here means the address was free and has been saved on the given uid.
        Assert.Equal("1:检测成功", await new Site().Get(BGW, "type", "EMAILREGIST", "email", email, "uid", uid));
        Assert.Equal(email, Site.Scalar("select email from e_user where user_id=@p0", uid));
    }

    [Fact]
    public async Task LoginAndLogout()
    {
        var site = await Site.LoggedIn();
        var captcha = await site.Response("ValidateCode.aspx");
        Assert.Equal("image/png", captcha.Content.Headers.ContentType.MediaType);
        // Fetching ValidateCode.aspx just replaced this session's code with four digits, so the
        // five-character "0000x" can never match.
        Assert.Equal("0:验证码输入不正确，请重新输入！", await site.Get(RR, "type", "YHDL", "account", site.Email, "pwd", Site.Md5(site.Password), "verifyCode", "0000x"));
        Assert.Contains("javascript:logout()", await site.Get("aboutUs.aspx"));
        Assert.Equal("1:退出成功", await site.Get(BGW, "type", "LOGOUT"));
        // After LOGOUT the page shows the captcha image of the login form instead of the logout
        // link.
        Assert.Contains("ValidateCode.aspx", await site.Get("aboutUs.aspx"));
        // GETFUNDETAIL needs a logged-in session, so it fails once logged out.
        Assert.Equal("0:数据获取失败", await site.Get(BGW, "type", "GETFUNDETAIL"));
    }

    [Fact]
    public async Task ForgottenPasswordByEmail()
    {
        var site = await Site.LoggedIn();
        Assert.Equal("0:验证码输入不正确，请重新输入！", await site.Get(RR, "type", "CSMM", "account", site.Email, "verifyCode", "1", "accountType", "1"));
        // The ekey for resending the reset mail is MD5 of e-mail, RespondKey and today's date.
        string ekey = Site.Md5(site.Email + Site.RespondKey + Site.Today);
        Assert.Equal("1:发送成功", await site.Get(RR, "type", "CFFJMMYJ", "email", site.Email, "ekey", ekey));
        // The reset link's verify uses the uid instead of the e-mail, with the same key and date.
        string verify = Site.Md5(site.Uid + Site.RespondKey + Site.Today);
        Assert.Contains("resetpassword.aspx?uid=" + site.Uid + "&verify=" + verify, Site.Outbox(site.Email));
        Assert.Equal("0:发送邮件失败,数据校验失败", await site.Get(RR, "type", "CFFJMMYJ", "email", site.Email, "ekey", "X"));

        Assert.Equal("0:数据校验错误", await site.Get(RR, "type", "SZMM", "accountType", "1", "token", "X", "uid", site.Uid, "pwd", "abc"));
        Assert.StartsWith("1:", await site.Get(RR, "type", "SZMM", "accountType", "1", "token", verify, "uid", site.Uid, "pwd", "abc"));
        // SZMM stores the new password upper-cased as sent ("abc" becomes "ABC"), unlike PWDCHANGE
        // below, which stores the MD5.
        Assert.Equal("ABC", Site.Scalar("select user_pwd from e_user where user_id=@p0", site.Uid));
        // Only accountType 1 (e-mail) and 2 (phone) are handled.
        Assert.Equal("0:无效的类型", await site.Get(RR, "type", "SZMM", "accountType", "3"));
    }

    [Fact]
    public async Task ForgottenPasswordByPhone()
    {
        var site = new Site();
        string phone = Site.Phone(), uid = "8" + Site.Next();
        Assert.Equal("0:该手机号码信息不存在", await site.Get(RR, "type", "RESENDMESSAGE", "account", phone));
        Site.Exec("insert into e_user(user_id,phone,user_pwd,status) values(@p0,@p1,'OLD','1')", uid, phone);
        // On success the phone number is appended after the message.
        Assert.Equal("1:发送成功phone:" + phone, await site.Get(RR, "type", "RESENDMESSAGE", "account", phone));
        Assert.Equal("0:请不要多次请求发送手机验证码", await site.Get(RR, "type", "RESENDMESSAGE", "account", phone));
        // The reset code lives in ph_vercode.forget_code, apart from the registration code in
        // reg_code.
        string code = (string)Site.Scalar("select forget_code from ph_vercode where phone=@p0", phone);
        Assert.Contains("找回密码验证码为：" + code, Site.Outbox(phone));

        Assert.Equal("0:手机校验码错误", await site.Get(RR, "type", "JYYZM", "phone", phone, "yzm", code + "1"));
        Assert.Equal("1:手机校验成功", await site.Get(RR, "type", "JYYZM", "phone", phone, "yzm", code));
        // For accountType 2 the token is the texted reset code, and the new password is stored
        // upper-cased as in the e-mail path.
        Assert.Equal("0:手机验证码无效", await site.Get(RR, "type", "SZMM", "accountType", "2", "token", "0", "phone", phone, "pwd", "x"));
        Assert.StartsWith("1:", await site.Get(RR, "type", "SZMM", "accountType", "2", "token", code, "phone", phone, "pwd", "newpwd"));
        Assert.Equal("NEWPWD", Site.Scalar("select user_pwd from e_user where user_id=@p0", uid));
        Assert.Equal("0:手机验证码无效", await site.Get(RR, "type", "SZMM", "accountType", "2", "token", code, "phone", phone, "pwd", "again"));   // used once only

        // Pins a known code with a fresh time, so the lock-out check below does not depend on the
        // random code or its age.
        Site.Exec("update ph_vercode set forget_code='1234',forget_time=now() where phone=@p0", phone);
        for (int i = 0; i < 5; i++)
            Assert.Equal("0:手机校验码错误", await site.Get(RR, "type", "JYYZM", "phone", phone, "yzm", "000" + i));
        Assert.Equal("0:手机校验码错误", await site.Get(RR, "type", "JYYZM", "phone", phone, "yzm", "1234"));   // five wrong tries end the code
    }

    [Fact]
    public async Task ChangePassword()
    {
        var site = await Site.LoggedIn();
        // PWDCHANGE takes the old and new passwords as plain text. It compares the old one against
        // the stored MD5 and stores the MD5 of the new one.
        Assert.Equal("0:原密码不正确", await site.Get(BGW, "type", "PWDCHANGE", "oldpwd", "wrong", "newpwd", "n1"));
        Assert.Equal("1:密码修改成功", await site.Get(BGW, "type", "PWDCHANGE", "oldpwd", site.Password, "newpwd", "n1"));
        Assert.Equal(Site.Md5("n1"), Site.Scalar("select user_pwd from e_user where user_id=@p0", site.Uid));
    }

    [Fact]
    public async Task ChangePhone()
    {
        var site = await Site.LoggedIn();
        string phone = Site.Phone();
        // A new Site has no login session, so XGXX is refused before any code is sent.
        Assert.Equal("0:帐号未登录", await new Site().Get(RR, "type", "XGXX", "mType", "01", "value", phone));
        string answer = await site.Get(RR, "type", "XGXX", "mType", "01", "value", phone);
        string verify = Site.Md5(site.Uid + phone + Site.RespondKey);
        // The answer is the query for the next step. Its verify is MD5 of uid, new phone and
        // RespondKey, with no date.
        Assert.Equal("1:?modifyPhone=" + phone + "&verify=" + verify, answer);
        // The code is texted to the new phone and kept in ph_vercode.mod_code.
        string code = (string)Site.Scalar("select mod_code from ph_vercode where phone=@p0", phone);
        Assert.Contains(code, Site.Outbox(phone));

        Assert.Equal("0:数据校验失败", await site.Get(RR, "type", "YZXGSJ", "phone", phone, "verifyCode", code, "verify", "X"));
        // With a valid verify, a wrong texted code is still refused, and the phone is only saved
        // on the next call.
        Assert.Equal("0:校验码错误", await site.Get(RR, "type", "YZXGSJ", "phone", phone, "verifyCode", code + "9", "verify", verify));
        Assert.Equal("1:修改成功", await site.Get(RR, "type", "YZXGSJ", "phone", phone, "verifyCode", code, "verify", verify));
        Assert.Equal(phone, Site.Scalar("select phone from e_user where user_id=@p0", site.Uid));
    }

    [Fact]
    public async Task ChangeEmail_MailedLinkSavesIt()
    {
        var site = await Site.LoggedIn();
        string email = "n" + Site.Next() + "@test.cn";
        Assert.Equal("1:发送成功", await site.Get(RR, "type", "XGXX", "mType", "02", "value", email));
        string link = System.Text.RegularExpressions.Regex.Match(Site.Outbox(email), "href='([^']*)'").Groups[1].Value;
        // The mailed link is absolute, so the test strips Site.Base to request it through the same
        // session.
        Assert.StartsWith(Site.Base + "modifyinfo.aspx?uid=" + site.Uid, link);
        Assert.Contains("XGYX", await site.Get(link.Substring(Site.Base.Length)));
        // Prefixing verify with 0 breaks its MD5, so the change is refused.
        Assert.Equal("0:数据校验失败", await site.Get(RR + "?type=XGYX&" + link.Split('?')[1].Replace("&verify=", "&verify=0")));
        // The same query the mail carries, sent with type XGYX, saves the new address.
        Assert.Equal("1:修改成功", await site.Get(RR + "?type=XGYX&" + link.Split('?')[1]));
        Assert.Equal(email, Site.Scalar("select email from e_user where user_id=@p0", site.Uid));
        // An address that now belongs to an account cannot be requested again.
        Assert.Equal("0:帐号已经存在", await site.Get(RR, "type", "XGXX", "mType", "02", "value", email));
    }

    [Fact]
    public async Task PersonalDetails()
    {
        var site = await Site.LoggedIn();
        // PERINFOCHECK answers 1 when the value is free and 0 when it is taken.
        Assert.Equal("1:邮箱号不存在", await site.Get(BGW, "type", "PERINFOCHECK", "cType", "email", "pVal", "x" + site.Email));
        Assert.Equal("0:该邮箱号已存在", await site.Get(BGW, "type", "PERINFOCHECK", "cType", "email", "pVal", site.Email));
        Assert.Equal("0:没有该检测类型", await site.Get(BGW, "type", "PERINFOCHECK", "cType", "x", "pVal", "1"));
        // SAVEPERINFO needs the whole set of #-separated fields. Two fields are too few.
        Assert.Equal("0:缺少参数", await site.Get(BGW, "type", "SAVEPERINFO", "info", "a#b"));
        string name = "n" + Site.Next();
        // Seven #-separated fields are sent. The birth date and city come back on
        // personalinfo.aspx below.
        Assert.Equal("1:更新成功", await site.Get(BGW, "type", "SAVEPERINFO", "info", name + "#张三#1#1990-02-03#广东省#深圳市#南山路"));
        string page = await site.Get("personalinfo.aspx");
        Assert.Contains("value=\"1990-02-03\"", page);
        Assert.Contains("深圳市", page);
        // The user name saved above now counts as taken.
        Assert.Equal("0:该用户名已存在", await site.Get(BGW, "type", "PERINFOCHECK", "cType", "un", "pVal", name));
    }

    [Fact]
    public async Task FeedbackAndSurvey()
    {
        var site = await Site.LoggedIn();
        string text = "意见" + Site.Next();
        Assert.Equal("1:感谢您的宝贵意见", await site.Get(RR, "type", "YJFK", "email", site.Email, "phone", "", "text", text));
        // The feedback text is stored as one row of feedheadback, which the count proves.
        Assert.Equal(1L, Site.Scalar("select count(*) from feedheadback where leave_message=@p0", text));
        Assert.Equal("1:保存成功", await site.Get(BGW, "type", "SUGGESTION", "answer", "会", "channelTxt", "朋友", "crTxt", "方便", "satisfactionTxt", "无",
            "serviceTime", "周末", "serviceTxt", "冲印", "problemList[]", "慢,", "improveList[]", "快,"));
        // The list fields arrive comma-terminated ("慢,"), and the stored value has the trailing
        // comma dropped.
        Assert.Equal("慢", Site.Scalar("select problemlist from torlatec_survey where user_id=@p0", site.Uid));
    }
}
