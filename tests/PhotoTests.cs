/*
 * Checks the photo lookup, check-result, image, download and receipt pages of the running site
 * against rows the tests write directly. Photos are stored with Site.AddPhoto or by inserts into
 * backup month tables. Lookups use a picture password that PicturePwd recomputes from the picture
 * id. Image answers are judged by content type, length or bytes, and JpegSize reads a JPEG's
 * dimensions from its start-of-frame segment.
 */
namespace XF.Tests;

public class PhotoTests
{
    /// <summary>
    /// The single page behind every BackGroundWork call; the operation is chosen by its type
    /// parameter.
    /// </summary>
    const string BGW = "BackGroundWork.aspx";

    [Fact]
    public async Task PhotoSearch_OtherLocalAndOrder()
    {
        var site = new Site();
        string pid = Site.Pid();
        Site.AddPhoto(pid);
        string time = DateTime.Now.ToString("HHmmss");
        // Reads the stored check time in the form the answer prints, so the expected text and the
        // password can be rebuilt from it.
        string checkTime = (string)Site.Scalar("select date_format(check_time,'%Y-%m-%d %H:%i:%s') from u_check_info where picture_id=@p0", pid);
        // The other lookup answers the id, the type, the check time, an expiry 365 days after the
        // check and the word other.
        string expected = "1:" + pid + "#居民身份证#" + checkTime + "#" + DateTime.Parse(checkTime).AddDays(365).ToString("yyyy-MM-dd") + "#other";
        // For the other lookup, the password is the check time as HHmmss.
        Assert.Equal(expected, await site.Get(BGW, "type", "TXCX", "info", "other#" + pid + "#" + DateTime.Parse(checkTime).ToString("HHmmss")));
        Assert.Equal("0:采集时间或查询密码不正确", await site.Get(BGW, "type", "TXCX", "info", "other#" + pid + "#000000x"));
        // The local lookup is refused for a guest before the time is checked.
        Assert.Equal("0:请先登录再进行本站查询", await site.Get(BGW, "type", "TXCX", "info", "local#" + pid + "#" + time));
        // Two '#' fields instead of three is a parameter error, and an unknown id is reported as
        // not existing.
        Assert.Equal("0:参数错误", await site.Get(BGW, "type", "TXCX", "info", "other#" + pid));
        Assert.Equal("0:该相片不存在", await site.Get(BGW, "type", "TXCX", "info", "other#" + Site.Pid() + "#1"));
        Assert.Equal("0:没有该订单号", await site.Get(BGW, "type", "TXCX", "info", "order#DG0#1"));
        string old = Site.Pid();
        // A photo stored with xpbz d is turned away by the other lookup with the old-version
        // message.
        Site.AddPhoto(old, xpbz: "d");
        Assert.Equal("0:该相片属于旧版证照，\n请登录后使用旧版证照通道进行查询", await site.Get(BGW, "type", "TXCX", "info", "other#" + old + "#1"));
    }

    [Fact]
    public async Task PhotoSearch_BackupMonthTablesAndExpiry()
    {
        var site = new Site();
        // The month suffix is yyMM of 400 days ago, matching the check time inserted below, so the
        // lookup has to reach that month's backup tables.
        string pid = Site.Pid(400), month = DateTime.Today.AddDays(-400).ToString("yyMM");
        foreach (string t in new[] { "u_check_info", "u_xp" })
            Site.Backup("create table if not exists " + t + "_" + month + " like " + t);
        Site.Backup("insert into u_check_info_" + month + "(picture_id,zjlx,checked,check_mode,xpbz,check_time) values(@p0,'21','1','0','1',now()-interval 400 day)", pid);
        Site.Backup("insert into u_xp_" + month + "(picture_id,xp) values(@p0,@p1)", pid, Site.Photo);
        string pwd = PicturePwd(pid);
        // Checked 400 days ago, the photo is past its 365-day validity, so both TXCX and SEARCH
        // report it expired.
        Assert.Equal("0:该相片已过期", await site.Get(BGW, "type", "TXCX", "info", "other#" + pid + "#" + pwd));
        Assert.Equal("0:您的电子相片已过期", await site.Get(BGW, "type", "SEARCH", "pid", pid, "pwd", pwd));
    }

    [Fact]
    public async Task Search_AcceptsThePicturePassword()
    {
        var site = new Site();
        string pid = Site.Pid(), unit = "unit" + Site.Next();
        Site.Exec("insert into u_user(user_id,tel_num,unit_name) values(@p0,'020-1','采集点')", unit);
        // The photo is linked to a unit that has a u_user row.
        Site.AddPhoto(pid, user: unit);
        // Split on '#', index 0 holds the code and id, 3 the receipt HTML, 4 a template page link
        // and 5 a receipt image link.
        string[] a = (await site.Get(BGW, "type", "SEARCH", "pid", pid, "pwd", PicturePwd(pid))).Split('#');
        Assert.Equal("1:" + pid, a[0]);
        Assert.Contains("证件类型：居民身份证", a[3]);
        Assert.Contains("回执有效期：至:" + DateTime.Today.AddDays(365).ToString("yyyy-MM-dd"), a[3]);
        Assert.Contains(Site.Stubs + "showtemplate.aspx?pid=" + pid, await site.Get(a[4]));   // its print template link
        Assert.Equal("image/png", (await site.Http.GetAsync(a[5])).Content.Headers.ContentType.MediaType);   // its 打印回执 link
        // A wrong vcode makes PrintTemplate.aspx answer an empty body.
        Assert.Equal("", await site.Get("PrintTemplate.aspx", "pid", pid, "vcode", "X"));
        Assert.Equal("0:您输入的查询密码不正确", await site.Get(BGW, "type", "SEARCH", "pid", pid, "pwd", "999999x"));
        Assert.Equal("0:没有该图像号的数据", await site.Get(BGW, "type", "SEARCH", "pid", Site.Pid(), "pwd", "1"));
    }

    // The stand-in's password: six digits from the MD5 of the picture id (stubs/lib/PictureIdInfo.cs).
    static string PicturePwd(string pid) =>
        (BitConverter.ToUInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.ASCII.GetBytes(pid)), 0) % 1000000).ToString("000000");

    [Fact]
    public async Task CheckResult_KeepsUniqueSignCookie()
    {
        var site = new Site();
        string pid = Site.Pid(), sign = "S" + Site.Next();
        Site.Exec("insert into u_upload_auto(picture_id,zjlx,province,city,checked,check_result,check_mode,uniquesign) values(@p0,'11','广东省','深圳市','2','不合格','0',@p1)", pid, sign);
        // While the row is at checked 2, JCJG answers 2 with the result text and sets the
        // uniquesign cookie to the row's sign.
        Assert.Equal("2:不合格", await site.Get(BGW, "type", "JCJG", "pid", pid));
        Assert.Equal(sign, site.Cookies.GetCookies(new Uri(Site.Base))["uniquesign"].Value);
        Assert.Equal("2:不合格", await site.Get(BGW, "type", "JCJG", "pid", pid));
        Assert.Equal(sign, site.Cookies.GetCookies(new Uri(Site.Base))["uniquesign"].Value);   // kept when asked again
        Site.Exec("update u_upload_auto set checked='1',check_result='合格' where picture_id=@p0", pid);
        // Once the row has passed, JCJG answers 1 and empties the cookie.
        Assert.Equal("1:成功", await site.Get(BGW, "type", "JCJG", "pid", pid));
        Assert.Equal("", site.Cookies.GetCookies(new Uri(Site.Base))["uniquesign"].Value);
        // An id with no upload row answers code 3, still processing.
        Assert.Equal("3:系统正在处理中，请稍候...", await site.Get(BGW, "type", "JCJG", "pid", Site.Pid()));
        // RECEIPTCHECK joins province and city, then the certificate type name, for the listed id.
        Assert.Equal("1:广东省深圳市 居民身份证", await site.Get(BGW, "type", "RECEIPTCHECK", "pidlist", pid));
    }

    [Fact]
    public async Task Images()
    {
        var site = new Site();
        string pid = Site.Pid();
        Site.AddPhoto(pid);
        // Each of these rtype values serves the photo as image/JPEG.
        foreach (string rtype in new[] { "ORDER", "YT", "HZ", "PAYOK" })
            Assert.Equal("image/JPEG", (await site.Response("ShowPhoto.aspx", "rtype", rtype, "pid", pid)).Content.Headers.ContentType.MediaType);
        byte[] cut = await (await site.Response("ShowPhoto.aspx", "rtype", "PHOTOCUT", "pid", pid)).Content.ReadAsByteArrayAsync();
        // Scaled to 240 high, the 390-wide photo becomes 390 × 240 / 567 ≈ 165 wide, which fits
        // within 280.
        Assert.Equal((165, 240), JpegSize(cut));   // the 390x567 photo fitted into 280x240
        Assert.Equal("image/JPEG", (await site.Response("Photo.aspx", "rtype", "YTK", "pid", pid)).Content.Headers.ContentType.MediaType);
        // An unknown id gives an empty body.
        Assert.Equal(0, (await site.Get("ShowPhoto.aspx", "rtype", "ORDER", "pid", Site.Pid())).Length);

        // pcode is the MD5 of the id followed by the download key text, and the stored photo bytes
        // come back unchanged.
        var download = await site.Response("DownloadPhoto.aspx", "pid", pid, "pcode", Site.Md5(pid + "REPLACE_WITH_DOWNLOAD_KEY"));
        Assert.Equal(Site.Photo, await download.Content.ReadAsByteArrayAsync());
        Assert.Equal(0, (await site.Get("DownloadPhoto.aspx", "pid", pid, "pcode", "X")).Length);

        // A 600x400 sheet is served without a key and must be larger than 1000 bytes.
        var sheet = await site.Response("PicDownload_new.aspx", "pid", pid, "w", "600", "h", "400");
        Assert.Equal("image/JPEG", sheet.Content.Headers.ContentType.MediaType);
        Assert.True((await sheet.Content.ReadAsByteArrayAsync()).Length > 1000);
        Assert.Equal(0, (await site.Get("PicDownload_new.aspx", "pid", pid, "w", "5000", "h", "5000")).Length);   // no smaller than the sheet: needs the key

        string unit = "unit" + Site.Next(), other = Site.Pid();
        Site.AddPhoto(other, user: "nounit" + Site.Next());
        // The unit of other has no u_user row, yet HzPic.aspx still draws a PNG receipt.
        Assert.Equal("image/png", (await site.Response("HzPic.aspx", "pid", other)).Content.Headers.ContentType.MediaType);   // a unit with no u_user row
        Site.Exec("insert into u_user(user_id,tel_num,unit_name) values(@p0,'020-1','采集点')", unit);
        // pid is moved to the unit that now has a u_user row.
        Site.Exec("update u_check_info set user_id=@p0 where picture_id=@p1", unit, pid);
        var receipt = await site.Response("HzPic.aspx", "pid", pid);
        Assert.Equal("image/png", receipt.Content.Headers.ContentType.MediaType);

        // From resultveiwing.aspx the picture id is masked, and the unit is still looked up by the real one.
        Site.Exec("update u_check_info set check_time='2026-01-02 03:04:05' where picture_id in (@p0,@p1)", pid, other);
        // Both photos now share a check time, so any difference between the two images comes from
        // the unit found through the real id.
        async Task<byte[]> FromResultPage(string id)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "HzPic.aspx?pid=" + id);
            // The Referer header makes HzPic.aspx treat the request as coming from
            // resultveiwing.aspx.
            request.Headers.Referrer = new Uri(Site.Base + "resultveiwing.aspx");
            return await (await site.Http.SendAsync(request)).Content.ReadAsByteArrayAsync();
        }
        Assert.NotEqual(await FromResultPage(other), await FromResultPage(pid));

    }

    // Width and height from a JPEG's start-of-frame segment.
    static (int, int) JpegSize(byte[] b)
    {
        // Scanning starts after the two-byte start marker. Each segment is skipped by the
        // big-endian length in bytes 2 and 3 after its marker, until a marker from C0 to C3 is
        // reached.
        int i = 2;
        while (b[i + 1] < 0xC0 || b[i + 1] > 0xC3) i += 2 + (b[i + 2] << 8 | b[i + 3]);
        // In that segment the height is at offsets 5 and 6 and the width at 7 and 8, both
        // big-endian, and the pair is returned as width then height.
        return (b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
    }

    [Fact]
    public async Task MyPhotos()
    {
        var site = await Site.LoggedIn();
        string pid = Site.Pid();
        Site.AddPhoto(pid);
        // One original photo and one paid certificate photo make both counts on the page 1.
        Site.Exec("insert into torlatec_original_photo_gallery(user_id,picture_id) values(@p0,@p1)", site.Uid, pid);
        Site.Exec("insert into torlatec_certificate_photo_gallery(user_id,picture_id,certificate_code,pay_status) values(@p0,@p1,'11','1')", site.Uid, pid);
        string page = await site.Get("myphoto.aspx");
        Assert.Contains("<span id=\"ytCount\">1</span>", page);
        Assert.Contains("<span id=\"zjzCount\">1</span>", page);
        Assert.Contains("pid='" + pid + "'", await site.Get("myzjz.aspx"));
        // A guest is sent back by script to choosecertificate.aspx.
        Assert.Contains("window.location='choosecertificate.aspx'", await new Site().Get("myphoto.aspx"));
    }

    [Fact]
    public async Task Receipts()
    {
        var site = new Site();
        // pcode is the MD5 of the id followed by the receipt salt text, and every receipt page
        // below needs it.
        string pid = Site.Pid(), pcode = Site.Md5(pid + "PHOTO_RECEIPT_SALT_PLACEHOLDER");
        Site.AddPhoto(pid);
        var redirect = await site.Response("huizhi.aspx", "pid", pid, "pcode", pcode);
        // A valid pcode redirects to HzPic.aspx at the address in the Location header, with
        // user_id 0.
        Assert.StartsWith("http://127.0.0.1:8080/HzPic.aspx?pid=" + pid + "&user_id=0&code=", redirect.Headers.Location.ToString());
        Assert.Contains("没有图像号或图像号格式不正确", await site.Get("huizhi.aspx", "pid", pid, "pcode", "X"));
        // printhuizhi.aspx embeds huizhi.aspx in an iframe and passes on the pcode, with & written
        // as &amp;.
        Assert.Contains("iframe id=\"receipt\" src=\"huizhi.aspx?pid=" + pid + "&amp;pcode=" + pcode, await site.Get("printhuizhi.aspx", "pid", pid, "pcode", pcode));

        // Every listed receipt variant shows the certificate type for the same photo.
        foreach (string kind in new[] { "bay", "crjamhxz", "crjcq", "crjgd", "crjgx", "crjgz", "crjsc", "crjyn", "edzgd", "edzgdst", "edzgdzh", "edzgx", "edzhb", "edzhn", "edzjj", "jsz", "jzz", "shbzk", "shbzkst" })
            Assert.Contains("<span id=\"zjlx\">居民身份证</span>", await site.Get("HZ/huizhi_" + kind + ".aspx", "pid", pid, "pcode", pcode));
        // With a wrong pcode, a variant page answers an empty body.
        Assert.Equal("", await site.Get("HZ/huizhi_edzgd.aspx", "pid", pid, "pcode", "X"));
        string old = Site.Pid(400);
        // For the id from Pid(400), the receipt reports the photo expired.
        Assert.Contains("该相片已过期", await site.Get("HZ/huizhi_bay.aspx", "pid", old, "pcode", Site.Md5(old + "PHOTO_RECEIPT_SALT_PLACEHOLDER")));

        // An old-version photo (flag 3) gets the site's own receipt for its type; an id that matches no other type gets crjgd.
        foreach (var (legacy, kind) in new[] { (Site.Pid(prefix: "AA2"), "shbzk"), (Site.Pid(), "crjgd") })
        {
            Site.AddPhoto(legacy, xpbz: "3");
            // The relative Location is followed after its leading slash is removed, matching the
            // other page paths given to Get.
            string local = (await site.Response("huizhi.aspx", "pid", legacy, "pcode", Site.Md5(legacy + "PHOTO_RECEIPT_SALT_PLACEHOLDER"))).Headers.Location.ToString();
            Assert.StartsWith("/HZ/huizhi_" + kind + ".aspx?pid=" + legacy, local);
            string receipt = await site.Get(local.Substring(1));
            Assert.Contains("<span id=\"pid\">" + legacy + "</span>", receipt);
            Assert.Contains("<span id=\"zjlx\">居民身份证</span>", receipt);
        }

        // Builds a 15-character id: 5301, six characters of a fresh id, then five digits from the
        // counter.
        string yn = "5301" + pid.Substring(1, 6) + Site.Next().ToString("00000").Substring(0, 5);
        Site.AddPhoto(yn);
        // The stored number has a leading E, which the receipt leaves out.
        Site.Exec("insert into u_sfzh(picture_id,sfzh) values(@p0,'E530102199001011234')", yn);
        Assert.Contains("身份证明号码：530102199001011234", await site.Get("HZ/huizhi_crjyn.aspx", "pid", yn, "pcode", Site.Md5(yn + "PHOTO_RECEIPT_SALT_PLACEHOLDER")));
    }
}
