/*
 * Stores and reads the records of a tender and bidding web application in SQL Server: states,
 * cities, tender categories and sub categories, advertisements, user profiles, tenders, bids,
 * passwords and feedback. Each public method builds one command or adapter on the shared
 * connection, copies values from a BAL object or plain arguments into parameters, and either
 * returns a new DataTable or the count from ExecuteNonQuery. A tender's life runs through several
 * methods: fillTenderDetails inserts it with a status, fillBidding adds bids, Tstatus and Fstatus
 * mark each bid, BidMail and ChangeMailStatus handle the bidder's mail flag, and updateBidStatus
 * changes the tender status that ArchieveTenders filters on. Most methods open the connection
 * themselves and close it before returning.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
/// <summary>
/// Keeps one SqlConnection for the object's lifetime and reuses the cmd, da and dt fields,
/// replacing them on every call, so each call hands back a new DataTable or a count of its own.
/// </summary>
public class DAL
{
    /// <summary>
    /// Shared by every method; methods that call Open without checking State need it closed on
    /// entry, because opening an already open SqlConnection throws InvalidOperationException.
    /// </summary>
    SqlConnection cn;
    /// <summary>
    /// Working fields, overwritten by the next call; reassigning dt later does not change a
    /// DataTable already returned to a caller.
    /// </summary>
    SqlCommand cmd;
    SqlDataAdapter da;
    DataTable dt;
    DataSet ds;

    public DAL()
    {
        // Reads the connection string entry named cnstr; if the entry is absent the indexer
        // returns null and ToString throws, so no DAL can be built. The connection stays closed
        // until a method opens it.
        cn = new SqlConnection(ConfigurationManager.ConnectionStrings["cnstr"].ToString());
    }
    #region state 
    /// <summary>
    /// Inserts one State row named b.sname and returns the rows affected, 1 on success.
    /// </summary>
    public int fillstate(BAL b)   //state Insertion 
    {
        cmd = new SqlCommand();
        cmd.CommandText = "insert into State(StateName) values(@sn)";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@sn", b.sname);
        cmd.Connection = cn;
        // Opens only when closed, so the insert still runs if the connection was left open before
        // the call.
        if (cn.State == ConnectionState.Closed)
        {
            cn.Open();
        }
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Returns every State row and column; with no states the table is empty, not null.
    /// </summary>
    public DataTable selectstate()
    {
        da = new SqlDataAdapter("select * from State", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    #region Tender
    /// <summary>
    /// Marks the bid with BidId b.Bid as 'Selected'; returns nothing, so a BidId that matches no
    /// row goes unnoticed.
    /// </summary>
    public void Tstatus(BAL b)
    {
        cmd = new SqlCommand("update Tender_Bidding set Status='Selected' where BidId=@Bid");
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@Bid", b.Bid);
        cmd.Connection = cn;
        cn.Open();
        cmd.ExecuteNonQuery();
        cn.Close();
    }
    /// <summary>
    /// Same as Tstatus but writes 'Not Selected', the other value a bid's Status gets after
    /// fillBidding.
    /// </summary>
    public void Fstatus(BAL b)
    {
        cmd = new SqlCommand("update Tender_Bidding set Status='Not Selected' where BidId=@Bid");
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@Bid", b.Bid);
        cmd.Connection = cn;
        cn.Open();
        cmd.ExecuteNonQuery();
        cn.Close();
    }


    #endregion
    /// <summary>
    /// Runs the Updatestate procedure with the state id and new name; the return is the count the
    /// server reports, which is -1 if the procedure sets NOCOUNT ON.
    /// </summary>
    public int updatestate(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "Updatestate";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@sid", b1.sid);
        cmd.Parameters.AddWithValue("@sname", b1.sname);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Runs Deletestate for b1.sid; the value is returned from inside try, and finally still closes
    /// the connection after it is read.
    /// </summary>
    public int deletestate(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "Deletestate";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@sid", b1.sid);
        cmd.Connection = cn;
        cn.Open();
        try
        {
            return cmd.ExecuteNonQuery();
        }
        finally
        {
            // Runs whether the procedure succeeds or throws, so a failed delete still leaves cn
            // closed for the next method.
            cn.Close();
        }
    }
    #endregion

    #region City
    /// <summary>
    /// Inserts a city named b.cname under the state id in b.sid; returns 1 on success.
    /// </summary>
    public int fillcity(BAL b)   //City Insertion 
    {
        cmd = new SqlCommand();
        cmd.CommandText = "insert into City(CityName,StateId) values(@cin,@sid)";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@cin", b.cname);
        cmd.Parameters.AddWithValue("@sid", b.sid);
        cmd.Connection = cn;
        if (cn.State == ConnectionState.Closed)
        {
            cn.Open();
        }
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// No CommandType is set, so the name goes out as a Text batch; SQL Server runs a batch whose
    /// first statement is a procedure name as a call to that procedure.
    /// </summary>
    public DataTable SelectCity()
    {
        da = new SqlDataAdapter("Selectcity", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    public DataTable selectcity(int id)
    {
        da = new SqlDataAdapter("selectct", cn);
        // Required here because the adapter was created from a bare name that must run as a
        // procedure with the added parameter.
        da.SelectCommand.CommandType = CommandType.StoredProcedure;
        da.SelectCommand.Parameters.AddWithValue("@sid", id);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Sends city id, new name and state id by name, so the order of AddWithValue calls does not
    /// matter to the procedure.
    /// </summary>
    public int updateCity(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "Updatecity";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@CityId", b1.cid);
        cmd.Parameters.AddWithValue("@CityName", b1.cname);
        cmd.Parameters.AddWithValue("@StateId", b1.sid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    public int deleteCity(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "Deletecity";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Cid", b1.cid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    #endregion

    #region Category
    /// <summary>
    /// Inserts a tender category named b.cat; returns 1 on success.
    /// </summary>
    public int fillcategory(BAL b)    //category Insert
    {
        cmd = new SqlCommand();
        cmd.CommandText = "insert into Tender_Category(CategoryName) values(@cat)";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@cat", b.cat);
        cmd.Connection = cn;
        if (cn.State == ConnectionState.Closed)
        {
            cn.Open();
        }
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Inserts a sub category under category id b.catid; selectSubcat(id) reads them back by that
    /// id.
    /// </summary>
    public int fillsubcategory(BAL b)    //sub category insert
    {
        cmd = new SqlCommand();
        cmd.CommandText = "insert into Tender_SubCategory(SubCategoryName,CategoryId) values(@scat,@catid)";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@scat", b.scat);
        cmd.Parameters.AddWithValue("@catid", b.catid);
        cmd.Connection = cn;
        if (cn.State == ConnectionState.Closed)
        {
            cn.Open();
        }
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Returns every Tender_Category row and column.
    /// </summary>
    public DataTable selectcat()
    {
        da = new SqlDataAdapter("select * from Tender_Category", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    public int updatecategory(BAL b1)       //category update
    {
        cmd = new SqlCommand();
        cmd.CommandText = "UpdateCategory";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@catid", b1.catid);
        cmd.Parameters.AddWithValue("@catname", b1.cat);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Same pattern as deletestate: finally closes the connection whether Deletecategory succeeds
    /// or throws.
    /// </summary>
    public int deletecategory(BAL b1)    //category delete
    {
        cmd = new SqlCommand();
        cmd.CommandText = "Deletecategory";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@catid", b1.catid);
        cmd.Connection = cn;
        cn.Open();
        try
        {
            return cmd.ExecuteNonQuery();
        }
        finally
        {
            cn.Close();
        }
    }

    /// <summary>
    /// Like SelectCity, relies on SQL Server running a batch that starts with a procedure name.
    /// </summary>
    public DataTable selectsubcat()
    {
        da = new SqlDataAdapter("Selectsubcat", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    public DataTable selectSubcat(int id)
    {
        da = new SqlDataAdapter("selectscat", cn);
        da.SelectCommand.CommandType = CommandType.StoredProcedure;
        da.SelectCommand.Parameters.AddWithValue("@catid", id);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Updates name and parent category of the sub category with id b1.scatid.
    /// </summary>
    public int updatesubcat(BAL b1)       //subcategory update
    {
        cmd = new SqlCommand();
        cmd.CommandText = "updateSubcat";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@SubCategoryId", b1.scatid);
        cmd.Parameters.AddWithValue("@SubCategoryName", b1.scat);
        cmd.Parameters.AddWithValue("@CategoryId", b1.catid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Deletes the sub category with id b1.scatid.
    /// </summary>
    public int deletesubcat(BAL b1)    //Sub category delete
    {
        cmd = new SqlCommand();
        cmd.CommandText = "deleteSubcat";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@SubCategoryId", b1.scatid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    #endregion

    #region Advertisement
    /// <summary>
    /// Inserts an advertisement with title, description, image and IsActive exactly as the caller
    /// set them on b; no conversion happens here.
    /// </summary>
    public int fillAdv(BAL b)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "insert into Advertisement(Title,Description,Image,IsActive) values(@AdvTitle,@AdvDesc,@AdvImage,@IsActive)";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@AdvTitle", b.AdvTitle);
        cmd.Parameters.AddWithValue("@AdvDesc", b.AdvDesc);
        cmd.Parameters.AddWithValue("@AdvImage", b.AdvImage);
        cmd.Parameters.AddWithValue("@IsActive", b.IsActive);
        cmd.Connection = cn;
        if (cn.State == ConnectionState.Closed)
        {
            cn.Open();
        }
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Returns every Advertisement row and column, active or not.
    /// </summary>
    public DataTable selectAdvetisement()
    {
        da = new SqlDataAdapter("select * from Advertisement", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// The row is chosen by b1.Aid, added last; named parameters make that order irrelevant to the
    /// procedure.
    /// </summary>
    public int updateAdvertise(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "Updateadvertise";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Title", b1.AdvTitle);
        cmd.Parameters.AddWithValue("@Description", b1.AdvDesc);
        cmd.Parameters.AddWithValue("@Image", b1.AdvImage);
        cmd.Parameters.AddWithValue("@IsActive", b1.IsActive);
        cmd.Parameters.AddWithValue("@Aid", b1.Aid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Deletes the advertisement with id b1.Aid.
    /// </summary>
    public int deleteAdvertise(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "Deleteteadvertise";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Aid", b1.Aid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    #endregion

    #region UserProfile
    /// <summary>
    /// Inserts one user with fifteen values; Type decides whether the user later appears in
    /// selectCompany ('Company') or selectBuyer ('Buyer'), and IsBlock is the flag BlockUser
    /// rewrites.
    /// </summary>
    public int fillUserProfile(BAL b)
    {
        cmd = new SqlCommand();
        cmd.CommandText = @"insert into User_Profile(CompanyName,FirstName,LastName,Gender,Address,StateId,CityId,Mobileno,Image,EmailId,Password,HintQuestion,HintAnswer,Type,IsBlock) 
                          values(@Compnm,@Fname,@Lname,@Gen,@Add,@Sid,@Cid,@Mobno,@UImage,@Eid,@Pass,@HQ,@HA,@Type,@IsBlock)";

        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@Compnm", b.Compnm);
        cmd.Parameters.AddWithValue("@Fname", b.Fname);
        cmd.Parameters.AddWithValue("@Lname", b.Lname);
        cmd.Parameters.AddWithValue("@Gen", b.gen);
        cmd.Parameters.AddWithValue("@Add", b.add);
        cmd.Parameters.AddWithValue("@Sid", b.sid);
        cmd.Parameters.AddWithValue("@Cid", b.cid);
        cmd.Parameters.AddWithValue("@Mobno", b.mobno);
        cmd.Parameters.AddWithValue("@UImage", b.UserImage);
        cmd.Parameters.AddWithValue("@Eid", b.Eid);
        cmd.Parameters.AddWithValue("@Pass", b.pass);
        cmd.Parameters.AddWithValue("@HQ", b.HQ);
        cmd.Parameters.AddWithValue("@HA", b.HA);
        cmd.Parameters.AddWithValue("@Type", b.type);
        cmd.Parameters.AddWithValue("@IsBlock", b.IsBlock);
        cmd.Connection = cn;
        if (cn.State == ConnectionState.Closed)
        {
            cn.Open();
        }
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Has no Open or Close: SqlDataAdapter.Fill opens a closed connection itself and closes it
    /// again afterwards, so cn ends closed; an already open connection would be left open.
    /// </summary>
    public DataTable selectuserprofile(BAL b)
    {
        cmd = new SqlCommand("SelectProfile", cn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@EmailId", b.Eid);
        da = new SqlDataAdapter(cmd);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Returns every User_Profile row and column, of every Type.
    /// </summary>
    public DataTable selectUser()
    {
        da = new SqlDataAdapter("select * from User_Profile", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Inner joins drop any company whose StateId or CityId has no match in State or City; each row
    /// carries all profile columns plus StateName and CityName.
    /// </summary>
    public DataTable selectCompany()
    {
        cmd = new SqlCommand("select U.*,S.StateName,C.CityName from User_Profile as U inner join State as S on U.StateId=S.StateId inner join City as C on U.CityId=C.CityId where Type='Company'", cn);
        cmd.CommandType = CommandType.Text;
        da = new SqlDataAdapter(cmd);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Same query as selectCompany with Type 'Buyer', with the same loss of rows that lack a
    /// matching state or city.
    /// </summary>
    public DataTable selectBuyer()
    {
        cmd = new SqlCommand("select U.*,S.StateName,C.CityName from User_Profile as U inner join State as S on U.StateId=S.StateId inner join City as C on U.CityId=C.CityId where Type='Buyer'", cn);
        cmd.CommandType = CommandType.Text;
        da = new SqlDataAdapter(cmd);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Sends no email, password, type or block flag; in this class passwords change through
    /// Changepassword and the block flag through BlockUser.
    /// </summary>
    public int updateProfile(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "UpdateUserProfile";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Pid", b1.Pid);
        cmd.Parameters.AddWithValue("@Compnm", b1.Compnm);
        cmd.Parameters.AddWithValue("@Fname", b1.Fname);
        cmd.Parameters.AddWithValue("@Lname", b1.Lname);
        cmd.Parameters.AddWithValue("@Gen", b1.gen);
        cmd.Parameters.AddWithValue("@Add", b1.add);
        cmd.Parameters.AddWithValue("@Sid", b1.sid);
        cmd.Parameters.AddWithValue("@Cid", b1.cid);
        cmd.Parameters.AddWithValue("@Mno", b1.mobno);
        cmd.Parameters.AddWithValue("@Img", b1.UserImage);
        cmd.Parameters.AddWithValue("@HQ", b1.HQ);
        cmd.Parameters.AddWithValue("@HA", b1.HA);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Writes b1.IsBlock for one ProfileId, so the same method blocks or unblocks depending on the
    /// value passed; returns 0 for an unknown id.
    /// </summary>
    public int BlockUser(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "update User_Profile set IsBlock=@IsBlock where ProfileId=@Pid";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@IsBlock", b1.IsBlock);
        cmd.Parameters.AddWithValue("@Pid", b1.Pid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Deletes the profile with id b1.Pid through DeleteUserProfile.
    /// </summary>
    public int deleteuserprofile(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "DeleteUserProfile";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Pid", b1.Pid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    #endregion

    #region Tenders
    /// <summary>
    /// Returns only CompanyName and ProfileId of company users, so callers get a name with its id
    /// and nothing else.
    /// </summary>
    public DataTable selectcomp()
    {
        da = new SqlDataAdapter("select CompanyName,ProfileId from User_Profile where Type='Company'", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Does not filter on Type, so any profile with that email is returned; an unknown email gives
    /// zero rows.
    /// </summary>
    public DataTable selectcompanybyEmail(BAL b)
    {
        da = new SqlDataAdapter("select CompanyName,ProfileId from User_Profile where EmailId=@Eid", cn);
        da.SelectCommand.CommandType = CommandType.Text;
        da.SelectCommand.Parameters.AddWithValue("@Eid", b.Eid);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Inserts a tender with fourteen values; BidStatus starts as b.TStatus and in this class
    /// changes afterwards only through updateBidStatus.
    /// </summary>
    public int fillTenderDetails(BAL b)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "insert into Tender_Details(TenderCode,Title,UploadDate,Image,Description,Minimum_Cost,ProfileId,CategoryId,SubCategoryId,StateId,CityId,StartingDate,EndingDate,BidStatus) values(@Tcode,@Ttitle,@UD,@TImage,@TDesc,@MCost,@Pid,@catid,@scatid,@sid,@cid,@SD,@ED,@Status)";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@Tcode", b.Tcode);
        cmd.Parameters.AddWithValue("@Ttitle", b.Ttitle);
        cmd.Parameters.AddWithValue("@UD", b.UD);
        cmd.Parameters.AddWithValue("@TImage", b.TImage);
        cmd.Parameters.AddWithValue("@TDesc", b.TDesc);
        cmd.Parameters.AddWithValue("@MCost", b.MCost);
        cmd.Parameters.AddWithValue("@Pid", b.Pid);
        cmd.Parameters.AddWithValue("@catid", b.catid);
        cmd.Parameters.AddWithValue("@scatid", b.scatid);
        cmd.Parameters.AddWithValue("@sid", b.sid);
        cmd.Parameters.AddWithValue("@cid", b.cid);
        cmd.Parameters.AddWithValue("@SD", b.SD);
        cmd.Parameters.AddWithValue("@ED", b.ED);
        cmd.Parameters.AddWithValue("@Status", b.TStatus);
        cmd.Connection = cn;
        if (cn.State == ConnectionState.Closed)
        {
            cn.Open();
        }
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    public DataTable selectTenderdetailAll(BAL b)
    {
        da = new SqlDataAdapter("SelecttenderdetailAll", cn);
        da.SelectCommand.CommandType = CommandType.StoredProcedure;
        da.SelectCommand.Parameters.AddWithValue("@Eid", b.Eid);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Reads through the Selecttenderdetail procedure name as a Text batch, like SelectCity.
    /// </summary>
    public DataTable selectTenderdetail()
    {
        da = new SqlDataAdapter("Selecttenderdetail", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    public DataTable SelectTenderById(BAL b)
    {
        da = new SqlDataAdapter("SelecttenderById", cn);
        da.SelectCommand.CommandType = CommandType.StoredProcedure;
        da.SelectCommand.Parameters.AddWithValue("@Eid", b.Eid);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    public int updatetender(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "Updatetenderdetail";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Tid", b1.Tid);
        cmd.Parameters.AddWithValue("@TCode", b1.Tcode);
        cmd.Parameters.AddWithValue("@Ttitle", b1.Ttitle);
        cmd.Parameters.AddWithValue("@UD", b1.UD);
        cmd.Parameters.AddWithValue("@TImage", b1.TImage);
        cmd.Parameters.AddWithValue("@TDesc", b1.TDesc);
        cmd.Parameters.AddWithValue("@MCost", b1.MCost);
        cmd.Parameters.AddWithValue("@Pid", b1.Pid);
        cmd.Parameters.AddWithValue("@Catid", b1.catid);
        cmd.Parameters.AddWithValue("@Scatid", b1.scatid);
        cmd.Parameters.AddWithValue("@Sid", b1.sid);
        cmd.Parameters.AddWithValue("@Cid", b1.cid);
        cmd.Parameters.AddWithValue("@SD", b1.SD);
        cmd.Parameters.AddWithValue("@ED", b1.ED);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Deletes the tender with id b1.Tid.
    /// </summary>
    public int deletetender(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "Deletetenderdetail";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Tid", b1.Tid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    #endregion

    #region Bidding
    /// <summary>
    /// Records one bid; Status is later overwritten by Tstatus or Fstatus and IsDone by
    /// ChangeMailStatus.
    /// </summary>
    public int fillBidding(BAL b)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "insert into Tender_Bidding(TenderId,EmailId,ProfileId,Bid_Cost,Bid_Date,Status,IsDone) values(@Tid,@Eid,@Pid,@BCost,@BDate,@Status,@IsDone)";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@Tid", b.Tid);
        cmd.Parameters.AddWithValue("@Eid", b.Eid);
        cmd.Parameters.AddWithValue("@Pid", b.Pid);
        cmd.Parameters.AddWithValue("@BCost", b.BCost);
        cmd.Parameters.AddWithValue("@BDate", b.BDate);
        cmd.Parameters.AddWithValue("@Status", b.BStatus);
        cmd.Parameters.AddWithValue("@IsDone", b.IsDone);
        cmd.Connection = cn;
        if (cn.State == ConnectionState.Closed)
        {
            cn.Open();
        }
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Reads all bids through the SelectBid procedure name sent as a Text batch.
    /// </summary>
    public DataTable selectBidding()
    {
        da = new SqlDataAdapter("SelectBid", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Changes bidder, cost and date of bid b1.Bid; neither status nor IsDone is passed.
    /// </summary>
    public int updatebidding(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "UpdateBid";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Bid", b1.Bid);
        cmd.Parameters.AddWithValue("@Pid", b1.Pid);
        cmd.Parameters.AddWithValue("@BCost", b1.BCost);
        cmd.Parameters.AddWithValue("@BDate", b1.BDate);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Deletes the bid with id b1.Bid.
    /// </summary>
    public int deletebidding(BAL b1)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "DeleteBid";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Bid", b1.Bid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    #endregion

    #region TendersSearch
    /// <summary>
    /// Both ends are inclusive: with d1 = 1 March and d2 = 31 March a StartingDate equal to either
    /// date matches; if d1 is after d2 no row passes both tests and the table is empty.
    /// </summary>
    public DataTable TendersBySdate(DateTime d1, DateTime d2)
    {
        da = new SqlDataAdapter("select TD.*,U.CompanyName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId=U.ProfileId where StartingDate >= @d1 And StartingDate <= @d2 ", cn);
        da.SelectCommand.Parameters.AddWithValue("@d1", d1);
        da.SelectCommand.Parameters.AddWithValue("@d2", d2);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Same inclusive range as TendersBySdate, applied to EndingDate instead.
    /// </summary>
    public DataTable TendersByEdate(DateTime d1, DateTime d2)
    {
        da = new SqlDataAdapter("select TD.*,U.CompanyName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId=U.ProfileId where EndingDate >= @d1 And EndingDate <= @d2 ", cn);
        da.SelectCommand.Parameters.AddWithValue("@d1", d1);
        da.SelectCommand.Parameters.AddWithValue("@d2", d2);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Adds StateName to each tender with its company name; a tender whose StateId or ProfileId has
    /// no match is dropped by the inner joins.
    /// </summary>
    public DataTable TendersByState(int id)
    {
        da = new SqlDataAdapter("select TD.*,U.CompanyName,S.StateName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId=U.ProfileId inner join State as S on TD.StateId=S.StateId where TD.StateId = '" + id + "' ", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Adds CityName to each tender of the given city, with the same inner join rule.
    /// </summary>
    public DataTable TendersByCity(int id)
    {
        da = new SqlDataAdapter("select TD.*,U.CompanyName,C.CityName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId=U.ProfileId inner join City as C on TD.CityId=C.CityId where TD.CityId = '" + id + "' ", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Adds CategoryName to each tender of the given category, with the same inner join rule.
    /// </summary>
    public DataTable TendersByCategory(int id)
    {
        da = new SqlDataAdapter("select TD.*,U.CompanyName,C.CategoryName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId=U.ProfileId inner join Tender_Category as C on TD.CategoryId=C.CategoryId where TD.CategoryId = '" + id + "' ", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Exact match on CompanyName; a null name is sent as an empty string, because a parameter
    /// whose value is null is not sent and the query would fail for want of it.
    /// </summary>
    public DataTable TendersByCompany(string cnm)
    {
        da = new SqlDataAdapter("select TD.*,U.CompanyName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId=U.ProfileId  where U.CompanyName = @cnm ", cn);
        da.SelectCommand.Parameters.AddWithValue("@cnm", cnm ?? string.Empty);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Same query as DatewiseTenders, but the date arrives as a string and is sent as a string
    /// parameter; null becomes an empty string for the same reason as in TendersByCompany.
    /// </summary>
    public DataTable ActiveTenders(string d1)
    {
        da = new SqlDataAdapter("select TD.*,U.CompanyName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId=U.ProfileId  where TD.UploadDate = @d1 ", cn);
        da.SelectCommand.Parameters.AddWithValue("@d1", d1 ?? string.Empty);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Equality, not a range: only tenders whose UploadDate equals d1 match.
    /// </summary>
    public DataTable DatewiseTenders(DateTime d1)
    {
        da = new SqlDataAdapter("select TD.*,U.CompanyName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId=U.ProfileId  where TD.UploadDate = @d1 ", cn);
        da.SelectCommand.Parameters.AddWithValue("@d1", d1);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Whole-title equality, not a substring search: 'Road' does not find 'Road Repair'.
    /// </summary>
    public DataTable SearchTender(String s1)
    {
        da = new SqlDataAdapter("select TD.*,U.CompanyName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId=U.ProfileId where TD.Title = @s1 ", cn);
        da.SelectCommand.Parameters.AddWithValue("@s1", s1 ?? string.Empty);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Returns tenders whose BidStatus is exactly 'Bidding Done', the value updateBidStatus must
    /// write for a tender to appear here.
    /// </summary>
    public DataTable ArchieveTenders()
    {
        da = new SqlDataAdapter("select TD.*,U.CompanyName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId=U.ProfileId  where TD.BidStatus ='Bidding Done'", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    #endregion

    #region AdminSelectByBidding

    /// <summary>
    /// Lists every bid on one tender together with the bidder's first, last and company name from
    /// User_Profile.
    /// </summary>
    public DataTable TendersByBidding(int tid)
    {
        da = new SqlDataAdapter("Select TB.*,U.FirstName,U.LastName,U.CompanyName from Tender_Bidding as TB inner join User_Profile as U on TB.ProfileId=U.ProfileId where TB.TenderId = '" + tid + "' ", cn);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    #endregion
    #region Mail Bid
    /// <summary>
    /// Relies on Fill to open and close cn, as TenderStatus does; returns all bid columns for that
    /// BidId, or no rows.
    /// </summary>
    public DataTable GetBidDetails(int BID)
    {
        da = new SqlDataAdapter("select * from Tender_Bidding where BidId='" + BID + "'", cn);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Returns only the BidStatus column; an unknown TenderId gives a table with zero rows.
    /// </summary>
    public DataTable TenderStatus(int TID)
    {
        da = new SqlDataAdapter("select BidStatus from Tender_Details where TenderId='" + TID + "'", cn);
        dt = new DataTable();
        da.Fill(dt);
        return dt;
    }
    /// <summary>
    /// Looks up the email stored on bid b.Bid, the address entered when fillBidding recorded it.
    /// </summary>
    public DataTable BidMail(BAL b)
    {
        da = new SqlDataAdapter("select EmailId from Tender_Bidding where BidId=@bid", cn);
        da.SelectCommand.CommandType = CommandType.Text;
        da.SelectCommand.Parameters.AddWithValue("@bid", b.Bid);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Sets IsDone to 'True' for one bid; no method in this class sets it back.
    /// </summary>
    public void ChangeMailStatus(int BID)
    {
        cmd = new SqlCommand("update Tender_Bidding set IsDone='True' where BidId='" + BID + "'", cn);
        cn.Open();
        cmd.ExecuteNonQuery();
        cn.Close();
    }
    #endregion

    #region ChangePassword
    /// <summary>
    /// The old password is part of the WHERE clause, so a wrong old password or email updates
    /// nothing and the method returns 0; 1 means the password changed.
    /// </summary>
    public int Changepassword(string OP, string NP, string eid)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "update User_Profile set Password=@New where Password=@Old and EmailId=@eid";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@Old", OP);
        cmd.Parameters.AddWithValue("@New", NP);
        cmd.Parameters.AddWithValue("@eid", eid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    /// <summary>
    /// Returns the Password column from Admin_Login for the email; zero rows when the email is
    /// unknown.
    /// </summary>
    public DataTable APassword(string email)
    {
        da = new SqlDataAdapter("select Password from Admin_Login where EmailId= @email ", cn);
        da.SelectCommand.Parameters.AddWithValue("@email", email ?? string.Empty);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Same lookup as APassword but against User_Profile.
    /// </summary>
    public DataTable UPassword(string email)
    {
        da = new SqlDataAdapter("select Password from User_Profile where EmailId= @email ", cn);
        da.SelectCommand.Parameters.AddWithValue("@email", email ?? string.Empty);
        dt = new DataTable();
        cn.Open();
        da.Fill(dt);
        cn.Close();
        return dt;
    }
    /// <summary>
    /// Same rule as Changepassword against Admin_Login: returns 0 unless both the email and the old
    /// password match a row.
    /// </summary>
    public int AdminChangepassword(string OP, string NP, string eid)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "update Admin_Login set Password=@New where Password=@Old and EmailId=@eid";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@Old", OP);
        cmd.Parameters.AddWithValue("@New", NP);
        cmd.Parameters.AddWithValue("@eid", eid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    #endregion
    #region Status
    /// <summary>
    /// Writes b.TStatus to the tender with id b.Tid; returns 0 for an unknown id.
    /// </summary>
    public int updateBidStatus(BAL b)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "update Tender_Details set BidStatus=@TStatus where TenderId=@Tid";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@TStatus", b.TStatus);
        cmd.Parameters.AddWithValue("@Tid", b.Tid);
        cmd.Connection = cn;
        cn.Open();
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    #endregion
    #region feedback
    /// <summary>
    /// Stores one feedback entry from b.name, b.email, b.org and b.feedback, with org going into
    /// the CompanyName column; returns 1 on success.
    /// </summary>
    public int Feedback(BAL b)
    {
        cmd = new SqlCommand();
        cmd.CommandText = "insert into Feedback(Name,EmailId,CompanyName,Feedback) values(@name,@email,@org,@feedback)";
        cmd.CommandType = CommandType.Text;
        cmd.Parameters.AddWithValue("@name", b.name);
        cmd.Parameters.AddWithValue("@email", b.email);
        cmd.Parameters.AddWithValue("@org", b.org);
        cmd.Parameters.AddWithValue("@feedback", b.feedback);
        cmd.Connection = cn;
        if (cn.State == ConnectionState.Closed)
        {
            cn.Open();
        }
        int i = cmd.ExecuteNonQuery();
        cn.Close();
        return i;
    }
    #endregion

}
