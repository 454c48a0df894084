/*
 * A single mutable class that only carries values: every member is a public read-write
 * auto-property with no checks or logic, so one instance holds whatever mix of text, numbers,
 * amounts and dates a caller sets.
 */
using System;
using System.Data.SqlClient;

public class BAL
{
    /// <summary>
    /// String properties stay null until assigned.
    /// </summary>
    public string sname { set; get; }
    public string cname { set; get; }
    public string type { set; get; }
    /// <summary>
    /// Integer properties start at 0 when unset.
    /// </summary>
    public int sid { set; get; }
    public int cid { set; get; }
    public int Tid { set; get; }
    public int Pid { set; get; }
    public int Bid { set; get; }
    public int Aid { set; get; }
    public int Fid { set; get; }
    public string cat { set; get; }
    public string scat { set; get; }
    public int catid { set; get; }
    public int scatid { set; get; }
    public string Utype { set; get; }
    public string UDesc { set; get; }
    public string AdvTitle { set; get; }
    public string AdvDesc { set; get; }
    public string AdvImage { set; get; }
    /// <summary>
    /// Held as an integer rather than a bool, so any value is accepted, not just 0 or 1.
    /// </summary>
    public Int32 IsActive { set; get; }
    public string Compnm { set; get; }
    public string Fname { set; get; }
    public string Lname { set; get; }
    public string gen { set; get; }
    public string add { set; get; }
    public string mobno { set; get; }
    public string UserImage { set; get; }
    public string Eid { set; get; }
    public string pass { set; get; }
    public string HQ { set; get; }
    public string HA { set; get; }
    public int IsBlock { set; get; }
    public string Tcode { set; get; }
    public string Ttitle { set; get; }
    /// <summary>
    /// Unset DateTime properties read as DateTime.MinValue.
    /// </summary>
    public DateTime UD { set; get; }
    public string TImage { set; get; }
    public string TDesc { set; get; }
    /// <summary>
    /// Unset decimal properties read as 0.
    /// </summary>
    public decimal MCost { set; get; }
    public DateTime SD { set; get; }
    public DateTime ED { set; get; }
    public string TStatus { set; get; }
    public DateTime BDate { set; get; }
    public decimal BCost { set; get; }
    public string BStatus { set; get; }
    public int IsDone { set; get; }
    public string name { set; get; }
    public string email { set; get; }
    public string org { set; get; }
    public string feedback { set; get; }

	/// <summary>
	/// Assigns nothing, so every property keeps its type's default.
	/// </summary>
	public BAL()
	{
	}
}
