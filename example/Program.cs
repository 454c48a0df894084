/*
 * Runs one pass of the site's flow against DAL, in the order the foreign keys need: first a state,
 * a city, a category and a sub-category, then a company and a buyer profile, a tender by the
 * company and a bid by the buyer, then Tstatus on that bid. It ends by printing the state's
 * tenders and the tender's bids. No insert returns its new key, so after each one Id reads the key
 * back from the matching select, and the next step's BAL carries it.
 */
using System;
using System.Data;
using System.Linq;

// Plays the part of the site's pages: each step fills a BAL and calls DAL, as a page's handler would.
class Program
{
    /// <summary>
    /// Uses Last rather than Single, so a name that already exists from an earlier run still
    /// resolves, to the last matching row returned. It throws if no row matches.
    /// </summary>
    static int Id(DataTable t, string column, string value, string idColumn)
    {
        return (int)t.Rows.Cast<DataRow>().Last(r => (string)r[column] == value)[idColumn];
    }

    static void Main()
    {
        var dal = new DAL();
        // b gathers the four place ids as they are found, and the profiles and the tender below
        // reuse them.
        var b = new BAL { sname = "Gujarat", cname = "Ahmedabad", cat = "Construction", scat = "Roads" };
        dal.fillstate(b);
        b.sid = Id(dal.selectstate(), "StateName", b.sname, "StateId");
        dal.fillcity(b);
        b.cid = Id(dal.selectcity(b.sid), "CityName", b.cname, "CityId");
        dal.fillcategory(b);
        b.catid = Id(dal.selectcat(), "CategoryName", b.cat, "CategoryId");
        dal.fillsubcategory(b);
        b.scatid = Id(dal.selectSubcat(b.catid), "SubCategoryName", b.scat, "SubCategoryId");

        // Each array holds the company name, the email and the type. The email is what finds each
        // profile id afterwards, so it must differ per user.
        foreach (var user in new[] { new[] { "Acme Infra", "acme@example.com", "Company" }, new[] { "Patel Traders", "patel@example.com", "Buyer" } })
        {
            dal.fillUserProfile(new BAL { Compnm = user[0], Fname = "Ravi", Lname = "Shah", gen = "Male", add = "CG Road", sid = b.sid, cid = b.cid,
                mobno = "9825000000", UserImage = "user.png", Eid = user[1], pass = "secret", HQ = "City of birth?", HA = "Surat", type = user[2] });
        }
        int company = Id(dal.selectUser(), "EmailId", "acme@example.com", "ProfileId");
        int buyer = Id(dal.selectUser(), "EmailId", "patel@example.com", "ProfileId");

        dal.fillTenderDetails(new BAL { Tcode = "T-001", Ttitle = "Ring road resurfacing", UD = DateTime.Today, TImage = "tender.png",
            TDesc = "Resurface 12 km", MCost = 2500000m, Pid = company, catid = b.catid, scatid = b.scatid, sid = b.sid, cid = b.cid,
            SD = DateTime.Today, ED = DateTime.Today.AddDays(30), TStatus = "Open" });
        int tender = Id(dal.selectTenderdetail(), "TenderCode", "T-001", "TenderId");

        dal.fillBidding(new BAL { Tid = tender, Eid = "patel@example.com", Pid = buyer, BCost = 2400000m, BDate = DateTime.Today, BStatus = "Pending" });
        // fillBidding gives no bid id, so the id is taken from the last of the tender's bids.
        var bid = dal.TendersByBidding(tender).Rows.Cast<DataRow>().Last();
        dal.Tstatus(new BAL { Bid = (int)bid["BidId"] });

        Console.WriteLine("Tenders in " + b.sname + ":");
        foreach (DataRow r in dal.TendersByState(b.sid).Rows)
            Console.WriteLine("  {0} {1} by {2}, from {3:d} to {4:d}, minimum {5}", r["TenderCode"], r["Title"], r["CompanyName"], r["StartingDate"], r["EndingDate"], r["Minimum_Cost"]);
        Console.WriteLine("Bids on tender " + tender + ":");
        foreach (DataRow r in dal.TendersByBidding(tender).Rows)
            Console.WriteLine("  bid {0} by {1} ({2}): {3}, {4}", r["BidId"], r["CompanyName"], r["EmailId"], r["Bid_Cost"], r["Status"]);
    }
}
