/*
 * xUnit tests that call DAL as the pages do and check each result by reading rows back through
 * DAL's own selects. Helpers build rows in foreign-key order. Places makes the four place rows,
 * User adds a profile in them, Tender adds a tender by a company and Bid adds a bid by a buyer.
 * Each helper returns a BAL whose id fields are filled by looking the new row up by name. The
 * failure tests check that a rejected call throws, stores nothing and leaves the next call
 * working.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using Xunit;

// Each test calls DAL as a page would, against the SQL Server stand-in that README's test command starts on db/Tender.sql.
// The tests share that database, so each one names its own rows.
public class DalTests
{
    readonly DAL dal = new DAL();

    /// <summary>
    /// Matches with object.Equals, so value must have the column's boxed type. An int id matches an
    /// int column but not a long one, and DBNull.Value matches null cells.
    /// </summary>
    static DataRow[] Rows(DataTable t, string column, object value)
    {
        return t.Rows.Cast<DataRow>().Where(r => r[column].Equals(value)).ToArray();
    }

    /// <summary>
    /// Single throws when the value matches no row or several. A name reused in the shared database
    /// therefore fails the test instead of picking one row.
    /// </summary>
    static int Id(DataTable t, string column, object value, string idColumn)
    {
        return (int)Rows(t, column, value).Single()[idColumn];
    }

    // A state, a city, a category and a sub-category, each named name.
    BAL Places(string name)
    {
        // All four rows share the one name, so tests can later check joined columns against it,
        // such as CityName "Up".
        var b = new BAL { sname = name, cname = name, cat = name, scat = name };
        dal.fillstate(b);
        b.sid = Id(dal.selectstate(), "StateName", name, "StateId");
        dal.fillcity(b);
        b.cid = Id(dal.selectcity(b.sid), "CityName", name, "CityId");
        dal.fillcategory(b);
        b.catid = Id(dal.selectcat(), "CategoryName", name, "CategoryId");
        dal.fillsubcategory(b);
        b.scatid = Id(dal.selectSubcat(b.catid), "SubCategoryName", name, "SubCategoryId");
        return b;
    }

    BAL User(string name, string type, BAL places)
    {
        // Eid becomes name + "@mail", the key used for the profile lookup and by the password
        // tests. Every user gets password "pw".
        var b = new BAL { Compnm = name, Fname = "F" + name, Lname = "L" + name, gen = "M", add = "Road", sid = places.sid, cid = places.cid,
            mobno = "98250", UserImage = "u.png", Eid = name + "@mail", pass = "pw", HQ = "Pet?", HA = "Tom", type = type };
        // The fill methods return the affected row count, so one insert gives 1.
        Assert.Equal(1, dal.fillUserProfile(b));
        b.Pid = Id(dal.selectUser(), "EmailId", b.Eid, "ProfileId");
        return b;
    }

    BAL Tender(string title, BAL company, BAL places, DateTime day)
    {
        // MCost 1500.50 checks that two decimal places survive the round trip. ED is day plus 30,
        // so 2031-03-04 gives 2031-04-03.
        var b = new BAL { Tcode = title, Ttitle = title, UD = day, TImage = "t.png", TDesc = "Desc", MCost = 1500.50m, Pid = company.Pid,
            catid = places.catid, scatid = places.scatid, sid = places.sid, cid = places.cid, SD = day, ED = day.AddDays(30), TStatus = "Open" };
        Assert.Equal(1, dal.fillTenderDetails(b));
        b.Tid = Id(dal.selectTenderdetail(), "Title", title, "TenderId");
        return b;
    }

    BAL Bid(BAL tender, BAL buyer, decimal cost)
    {
        var b = new BAL { Tid = tender.Tid, Eid = buyer.Eid, Pid = buyer.Pid, BCost = cost, BDate = new DateTime(2030, 1, 2), BStatus = "Pending" };
        Assert.Equal(1, dal.fillBidding(b));
        // Takes the buyer's last bid on this tender, in case the same buyer bid on it before.
        b.Bid = (int)Rows(dal.TendersByBidding(tender.Tid), "ProfileId", buyer.Pid).Last()["BidId"];
        return b;
    }

    [Fact]
    public void States()
    {
        Assert.Equal(1, dal.fillstate(new BAL { sname = "StA" }));
        Assert.Equal(1, dal.fillstate(new BAL { sname = "StB" }));
        int a = Id(dal.selectstate(), "StateName", "StA", "StateId"), b = Id(dal.selectstate(), "StateName", "StB", "StateId");
        Assert.Equal(1, dal.updatestate(new BAL { sid = a, sname = "StA2" }));
        Assert.Equal("StA2", Rows(dal.selectstate(), "StateId", a).Single()["StateName"]);
        Assert.Equal(1, dal.deletestate(new BAL { sid = a }));
        Assert.Empty(Rows(dal.selectstate(), "StateId", a));
        Assert.Single(Rows(dal.selectstate(), "StateId", b));
        dal.fillcity(new BAL { cname = "StCt", sid = b });
        Assert.Throws<SqlException>(() => dal.deletestate(new BAL { sid = b }));   // a state with cities stays, and so does the DAL
        Assert.Single(Rows(dal.selectstate(), "StateId", b));
    }

    [Fact]
    public void Cities()
    {
        int s1 = Places("CtS1").sid, s2 = Places("CtS2").sid;
        Assert.Equal(1, dal.fillcity(new BAL { cname = "CtA", sid = s1 }));
        Assert.Equal(1, dal.fillcity(new BAL { cname = "CtB", sid = s1 }));
        Assert.Equal("CtS1", Rows(dal.SelectCity(), "CityName", "CtA").Single()["StateName"]);
        // Three cities: the one Places made, plus CtA and CtB.
        Assert.Equal(3, dal.selectcity(s1).Rows.Count);
        int a = Id(dal.selectcity(s1), "CityName", "CtA", "CityId");
        // Renames CtA and moves it to s2 in one update, so the check reads it through s2's list.
        Assert.Equal(1, dal.updateCity(new BAL { cid = a, cname = "CtA2", sid = s2 }));
        Assert.Equal("CtA2", Rows(dal.selectcity(s2), "CityId", a).Single()["CityName"]);
        Assert.Equal(1, dal.deleteCity(new BAL { cid = a }));
        Assert.Empty(Rows(dal.SelectCity(), "CityId", a));
        // Back to two after the delete: the city from Places and CtB.
        Assert.Equal(2, dal.selectcity(s1).Rows.Count);
    }

    [Fact]
    public void Categories()
    {
        Assert.Equal(1, dal.fillcategory(new BAL { cat = "CaA" }));
        Assert.Equal(1, dal.fillcategory(new BAL { cat = "CaB" }));
        int a = Id(dal.selectcat(), "CategoryName", "CaA", "CategoryId");
        Assert.Equal(1, dal.updatecategory(new BAL { catid = a, cat = "CaA2" }));
        Assert.Equal("CaA2", Rows(dal.selectcat(), "CategoryId", a).Single()["CategoryName"]);
        Assert.Equal(1, dal.deletecategory(new BAL { catid = a }));
        Assert.Empty(Rows(dal.selectcat(), "CategoryId", a));
        int b = Id(dal.selectcat(), "CategoryName", "CaB", "CategoryId");
        dal.fillsubcategory(new BAL { scat = "CaSc", catid = b });
        Assert.Throws<SqlException>(() => dal.deletecategory(new BAL { catid = b }));   // a category with sub-categories stays, and so does the DAL
        Assert.Single(Rows(dal.selectcat(), "CategoryId", b));
    }

    [Fact]
    public void SubCategories()
    {
        int c1 = Places("ScC1").catid, c2 = Places("ScC2").catid;
        Assert.Equal(1, dal.fillsubcategory(new BAL { scat = "ScA", catid = c1 }));
        Assert.Equal("ScC1", Rows(dal.selectsubcat(), "SubCategoryName", "ScA").Single()["CategoryName"]);
        // Two: the sub-category from Places plus ScA.
        Assert.Equal(2, dal.selectSubcat(c1).Rows.Count);
        int a = Id(dal.selectSubcat(c1), "SubCategoryName", "ScA", "SubCategoryId");
        Assert.Equal(1, dal.updatesubcat(new BAL { scatid = a, scat = "ScA2", catid = c2 }));
        Assert.Equal("ScA2", Rows(dal.selectSubcat(c2), "SubCategoryId", a).Single()["SubCategoryName"]);
        Assert.Equal(1, dal.deletesubcat(new BAL { scatid = a }));
        Assert.Empty(Rows(dal.selectsubcat(), "SubCategoryId", a));
        // c2 keeps only its own sub-category, because the moved ScA has been deleted.
        Assert.Single(dal.selectSubcat(c2).Rows);
    }

    [Fact]
    public void Advertisements()
    {
        Assert.Equal(1, dal.fillAdv(new BAL { AdvTitle = "AdA", AdvDesc = "Sale", AdvImage = "a.png", IsActive = 1 }));
        Assert.Equal(1, dal.fillAdv(new BAL { AdvTitle = "AdB", AdvDesc = "Sale", AdvImage = "b.png", IsActive = 0 }));
        int a = Id(dal.selectAdvetisement(), "Title", "AdA", "AdvertisementId");
        Assert.Equal(1, dal.updateAdvertise(new BAL { Aid = a, AdvTitle = "AdA2", AdvDesc = "New", AdvImage = "c.png", IsActive = 0 }));
        var row = Rows(dal.selectAdvetisement(), "AdvertisementId", a).Single();
        // Compares the values as objects, so IsActive must come back as an int 0, not a bool.
        Assert.Equal(new object[] { "AdA2", "New", "c.png", 0 }, new[] { row["Title"], row["Description"], row["Image"], row["IsActive"] });
        Assert.Equal(1, dal.deleteAdvertise(new BAL { Aid = a }));
        Assert.Empty(Rows(dal.selectAdvetisement(), "AdvertisementId", a));
        Assert.Single(Rows(dal.selectAdvetisement(), "Title", "AdB"));
    }

    [Fact]
    public void UserProfiles()
    {
        var places = Places("Up");
        var company = User("UpCo", "Company", places);
        var buyer = User("UpBu", "Buyer", places);
        Assert.Equal("UpCo", dal.selectuserprofile(company).Rows.Cast<DataRow>().Single()["CompanyName"]);
        var companies = dal.selectCompany();
        // selectCompany joins the city and lists only profiles of type Company, so the buyer is
        // absent.
        Assert.Equal("Up", Rows(companies, "ProfileId", company.Pid).Single()["CityName"]);
        Assert.Empty(Rows(companies, "ProfileId", buyer.Pid));
        Assert.Equal("Up", Rows(dal.selectBuyer(), "ProfileId", buyer.Pid).Single()["StateName"]);
        Assert.Empty(Rows(dal.selectBuyer(), "ProfileId", company.Pid));
        company.Compnm = "UpCo2";
        Assert.Equal(1, dal.updateProfile(company));
        var row = Rows(dal.selectUser(), "ProfileId", company.Pid).Single();
        // Only Compnm changed, so Password and Type must keep the values User gave them.
        Assert.Equal(new object[] { "UpCo2", "pw", "Company" }, new[] { row["CompanyName"], row["Password"], row["Type"] });
        Assert.Equal(1, dal.BlockUser(new BAL { Pid = buyer.Pid, IsBlock = 1 }));
        Assert.Equal(1, Rows(dal.selectUser(), "ProfileId", buyer.Pid).Single()["IsBlock"]);
        Assert.Equal(1, dal.deleteuserprofile(company));
        Assert.Empty(Rows(dal.selectUser(), "ProfileId", company.Pid));
        Assert.Single(Rows(dal.selectUser(), "ProfileId", buyer.Pid));
    }

    [Fact]
    public void Tenders()
    {
        var places = Places("Td");
        var company = User("TdCo", "Company", places);
        var buyer = User("TdBu", "Buyer", places);
        Assert.Single(Rows(dal.selectcomp(), "ProfileId", company.Pid));
        Assert.Empty(Rows(dal.selectcomp(), "ProfileId", buyer.Pid));
        // The first row found for the company's BAL must be the company itself.
        Assert.Equal(company.Pid, dal.selectcompanybyEmail(company).Rows[0]["ProfileId"]);
        var a = Tender("TdA", company, places, new DateTime(2031, 3, 4));
        var b = Tender("TdB", company, places, new DateTime(2031, 3, 5));
        Assert.Equal("TdCo", Rows(dal.selectTenderdetail(), "TenderId", a.Tid).Single()["CompanyName"]);
        var all = dal.selectTenderdetailAll(company);
        // Exactly the two tenders this company posted.
        Assert.Equal(2, all.Rows.Count);
        Assert.Equal(new object[] { "Td", "Td", "Td", "Td" }, new[] { "CategoryName", "SubCategoryName", "StateName", "CityName" }.Select(c => all.Rows[0][c]));
        var stored = Rows(dal.SelectTenderById(company), "TenderId", a.Tid).Single();
        // Minimum_Cost must come back as decimal 1500.50, and EndingDate as the start day plus 30.
        Assert.Equal(new object[] { 1500.50m, new DateTime(2031, 4, 3) }, new[] { stored["Minimum_Cost"], stored["EndingDate"] });
        a.Ttitle = "TdA2";
        a.MCost = 99m;
        Assert.Equal(1, dal.updatetender(a));
        // The status set here is read back as BidStatus.
        Assert.Equal(1, dal.updateBidStatus(new BAL { Tid = a.Tid, TStatus = "Closed" }));
        var row = Rows(dal.SelectTenderById(company), "TenderId", a.Tid).Single();
        Assert.Equal(new object[] { "TdA2", 99m, "Closed" }, new[] { row["Title"], row["Minimum_Cost"], row["BidStatus"] });
        Assert.Equal(1, dal.deletetender(a));
        // After a is deleted, only b is left for this company.
        Assert.Equal(b.Tid, dal.SelectTenderById(company).Rows.Cast<DataRow>().Single()["TenderId"]);
    }

    [Fact]
    public void Bids()
    {
        var places = Places("Bd");
        var company = User("BdCo", "Company", places);
        var buyer = User("BdBu", "Buyer", places);
        var other = User("BdBu2", "Buyer", places);
        var tender = Tender("BdT", company, places, new DateTime(2031, 5, 6));
        var a = Bid(tender, buyer, 1000m);
        var b = Bid(tender, other, 1200m);
        var bid = Rows(dal.selectBidding(), "BidId", a.Bid).Single();
        // A bid row joins the tender's Title and the bidder's CompanyName.
        Assert.Equal(new object[] { "BdT", "BdBu", 1000m }, new[] { bid["Title"], bid["CompanyName"], bid["Bid_Cost"] });
        a.BCost = 900m;
        Assert.Equal(1, dal.updatebidding(a));
        // Tstatus marks a as "Selected" and Fstatus marks b as "Not Selected", as the checks below
        // read.
        dal.Tstatus(a);
        dal.Fstatus(b);
        var bids = dal.TendersByBidding(tender.Tid);
        // FirstName is "F" + name, as set by User.
        Assert.Equal(new object[] { 900m, "Selected", "FBdBu" }, new[] { "Bid_Cost", "Status", "FirstName" }.Select(c => Rows(bids, "BidId", a.Bid).Single()[c]));
        Assert.Equal("Not Selected", Rows(bids, "BidId", b.Bid).Single()["Status"]);
        Assert.Equal(1, dal.deletebidding(a));
        Assert.Equal(b.Bid, dal.TendersByBidding(tender.Tid).Rows.Cast<DataRow>().Single()["BidId"]);
    }

    [Fact]
    public void TenderSearch()
    {
        var p1 = Places("Se1");
        var p2 = Places("Se2");
        var a = Tender("SeA", User("SeCoA", "Company", p1), p1, new DateTime(2032, 6, 10));
        var b = Tender("SeB", User("SeCoB", "Company", p2), p2, new DateTime(2032, 8, 20));
        // Setting b to "Bidding Done" is what makes ArchieveTenders find b and not a.
        dal.updateBidStatus(new BAL { Tid = b.Tid, TStatus = "Bidding Done" });
        Action<DataTable, BAL, BAL> finds = (t, found, notFound) =>
        {
            Assert.Single(Rows(t, "TenderId", found.Tid));
            Assert.Empty(Rows(t, "TenderId", notFound.Tid));
        };
        // The old culture is restored in finally, so a failing assertion does not leave en-GB in
        // place for later tests.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("en-GB");   // day-first: the dates must reach the server as dates, not as this text
        try
        {
            // a starts on 2032-06-10, inside June, and b starts on 2032-08-20, outside it.
            finds(dal.TendersBySdate(new DateTime(2032, 6, 1), new DateTime(2032, 6, 30)), a, b);
            // b ends on 2032-09-19 (August 20 plus 30 days), and a ends on 2032-07-10.
            finds(dal.TendersByEdate(new DateTime(2032, 9, 1), new DateTime(2032, 9, 30)), b, a);
            // Looks up b's start date.
            finds(dal.DatewiseTenders(new DateTime(2032, 8, 20)), b, a);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        finds(dal.TendersByState(p1.sid), a, b);
        finds(dal.TendersByCity(p2.cid), b, a);
        finds(dal.TendersByCategory(p1.catid), a, b);
        finds(dal.TendersByCompany("SeCoB"), b, a);
        // The date is passed as text, month first, to mean June 10, a's date.
        finds(dal.ActiveTenders("06/10/2032"), a, b);
        finds(dal.SearchTender("SeA"), a, b);
        finds(dal.ArchieveTenders(), b, a);
    }

    [Fact]
    public void BidMail()
    {
        var places = Places("Bm");
        var tender = Tender("BmT", User("BmCo", "Company", places), places, new DateTime(2033, 1, 1));
        var bid = Bid(tender, User("BmBu", "Buyer", places), 10m);
        Assert.Equal("Open", dal.TenderStatus(tender.Tid).Rows[0]["BidStatus"]);
        Assert.Equal("BmBu@mail", dal.BidMail(bid).Rows[0]["EmailId"]);
        // IsDone starts false, and ChangeMailStatus sets it true.
        Assert.Equal(false, dal.GetBidDetails(bid.Bid).Rows[0]["IsDone"]);
        dal.ChangeMailStatus(bid.Bid);
        Assert.Equal(true, dal.GetBidDetails(bid.Bid).Rows[0]["IsDone"]);
    }

    [Fact]
    public void Passwords()
    {
        User("PwU", "Buyer", Places("Pw"));
        Assert.Equal(1, dal.Changepassword("pw", "pw2", "PwU@mail"));
        Assert.Equal("pw2", dal.UPassword("PwU@mail").Rows[0]["Password"]);
        // Relies on an admin row with this email and the password "admin" in the database. The
        // next call changes that password, so this check only holds on a freshly loaded database.
        Assert.Equal("admin", dal.APassword("admin@tender.local").Rows[0]["Password"]);
        Assert.Equal(1, dal.AdminChangepassword("admin", "admin2", "admin@tender.local"));
        Assert.Equal("admin2", dal.APassword("admin@tender.local").Rows[0]["Password"]);
    }

    [Fact]
    public void Feedback()
    {
        Assert.Equal(1, dal.Feedback(new BAL { name = "Fb", email = "fb@mail", org = "FbCo", feedback = "Good" }));
    }

    [Fact]
    public void UnsetTextFieldFailsAndStoresNothing()
    {
        // An empty BAL leaves sname null, and the server rejects the insert.
        Assert.Throws<SqlException>(() => dal.fillstate(new BAL()));
        // A new DAL instance shows that no null-named state was stored.
        Assert.Empty(Rows(new DAL().selectstate(), "StateName", DBNull.Value));
        int sid = Places("Ut").sid;
        // An update with no name fails as well and leaves the old name in place.
        Assert.Throws<SqlException>(() => new DAL().updatestate(new BAL { sid = sid }));
        Assert.Single(Rows(new DAL().selectstate(), "StateName", "Ut"));
    }

    [Fact]
    public void UnsetDateFailsBeforeStoring()
    {
        var places = Places("Ud");
        var company = User("UdCo", "Company", places);
        // UD is not set, so it stays at year 1. That is below SqlDateTime's minimum of 1753, so
        // SqlClient throws SqlTypeException before anything is sent.
        Assert.Throws<SqlTypeException>(() => dal.fillTenderDetails(new BAL { Ttitle = "UdT", Tcode = "", TImage = "", TDesc = "", TStatus = "", Pid = company.Pid,
            SD = DateTime.Today, ED = DateTime.Today }));
        Assert.Empty(Rows(new DAL().selectTenderdetail(), "Title", "UdT"));
    }

    [Fact]
    public void WrongOldPasswordChangesNothing()
    {
        User("WpU", "Buyer", Places("Wp"));
        // A wrong old password updates no row, so the call returns 0.
        Assert.Equal(0, dal.Changepassword("wrong", "x", "WpU@mail"));
        Assert.Equal("pw", dal.UPassword("WpU@mail").Rows[0]["Password"]);
        Assert.Equal(0, dal.AdminChangepassword("wrong", "x", "admin@tender.local"));
        // Checks NotEqual rather than "admin", because the Passwords test may already have changed
        // the admin password.
        Assert.NotEqual("x", dal.APassword("admin@tender.local").Rows[0]["Password"]);
    }

    [Fact]
    public void NullSearchStringsFindNothing()
    {
        // Null search text gives empty tables rather than an exception.
        Assert.Empty(dal.TendersByCompany(null).Rows);
        Assert.Empty(dal.SearchTender(null).Rows);
        Assert.Empty(dal.ActiveTenders(null).Rows);
    }
}
