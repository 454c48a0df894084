-- Tender database for SQL Server: the tables and stored procedures that src/DAL.cs calls, and the admin account.
create table State(StateId int identity(1,1) primary key, StateName varchar(50))
GO
create table City(CityId int identity(1,1) primary key, CityName varchar(50), StateId int references State(StateId))
GO
create table Tender_Category(CategoryId int identity(1,1) primary key, CategoryName varchar(50))
GO
create table Tender_SubCategory(SubCategoryId int identity(1,1) primary key, SubCategoryName varchar(50), CategoryId int references Tender_Category(CategoryId))
GO
create table Advertisement(AdvertisementId int identity(1,1) primary key, Title varchar(100), Description varchar(500), Image varchar(200), IsActive int)
GO
create table User_Profile(ProfileId int identity(1,1) primary key, CompanyName varchar(100), FirstName varchar(50), LastName varchar(50),
    Gender varchar(10), Address varchar(200), StateId int, CityId int, Mobileno varchar(20), Image varchar(200), EmailId varchar(100),
    Password varchar(50), HintQuestion varchar(200), HintAnswer varchar(100), Type varchar(10), IsBlock int)
GO
create table Tender_Details(TenderId int identity(1,1) primary key, TenderCode varchar(50), Title varchar(100), UploadDate datetime,
    Image varchar(200), Description varchar(1000), Minimum_Cost decimal(18,2), ProfileId int, CategoryId int, SubCategoryId int,
    StateId int, CityId int, StartingDate datetime, EndingDate datetime, BidStatus varchar(50))
GO
create table Tender_Bidding(BidId int identity(1,1) primary key, TenderId int, EmailId varchar(100), ProfileId int, Bid_Cost decimal(18,2),
    Bid_Date datetime, Status varchar(50), IsDone bit)
GO
create table Admin_Login(EmailId varchar(100), Password varchar(50))
GO
create table Feedback(Name varchar(50), EmailId varchar(100), CompanyName varchar(100), Feedback varchar(1000))
GO
insert into Admin_Login(EmailId, Password) values('admin@tender.local', 'admin')
GO

create procedure Updatestate @sid int, @sname varchar(50) as
update State set StateName = @sname where StateId = @sid
GO
create procedure Deletestate @sid int as
delete from State where StateId = @sid
GO
create procedure Selectcity as
select C.*, S.StateName from City as C inner join State as S on C.StateId = S.StateId
GO
create procedure selectct @sid int as
select * from City where StateId = @sid
GO
create procedure Updatecity @CityId int, @CityName varchar(50), @StateId int as
update City set CityName = @CityName, StateId = @StateId where CityId = @CityId
GO
create procedure Deletecity @Cid int as
delete from City where CityId = @Cid
GO
create procedure UpdateCategory @catid int, @catname varchar(50) as
update Tender_Category set CategoryName = @catname where CategoryId = @catid
GO
create procedure Deletecategory @catid int as
delete from Tender_Category where CategoryId = @catid
GO
create procedure Selectsubcat as
select SC.*, C.CategoryName from Tender_SubCategory as SC inner join Tender_Category as C on SC.CategoryId = C.CategoryId
GO
create procedure selectscat @catid int as
select * from Tender_SubCategory where CategoryId = @catid
GO
create procedure updateSubcat @SubCategoryId int, @SubCategoryName varchar(50), @CategoryId int as
update Tender_SubCategory set SubCategoryName = @SubCategoryName, CategoryId = @CategoryId where SubCategoryId = @SubCategoryId
GO
create procedure deleteSubcat @SubCategoryId int as
delete from Tender_SubCategory where SubCategoryId = @SubCategoryId
GO
create procedure Updateadvertise @Title varchar(100), @Description varchar(500), @Image varchar(200), @IsActive int, @Aid int as
update Advertisement set Title = @Title, Description = @Description, Image = @Image, IsActive = @IsActive where AdvertisementId = @Aid
GO
create procedure Deleteteadvertise @Aid int as
delete from Advertisement where AdvertisementId = @Aid
GO
create procedure SelectProfile @EmailId varchar(100) as
select * from User_Profile where EmailId = @EmailId
GO
create procedure UpdateUserProfile @Pid int, @Compnm varchar(100), @Fname varchar(50), @Lname varchar(50), @Gen varchar(10), @Add varchar(200),
    @Sid int, @Cid int, @Mno varchar(20), @Img varchar(200), @HQ varchar(200), @HA varchar(100) as
update User_Profile set CompanyName = @Compnm, FirstName = @Fname, LastName = @Lname, Gender = @Gen, Address = @Add, StateId = @Sid,
    CityId = @Cid, Mobileno = @Mno, Image = @Img, HintQuestion = @HQ, HintAnswer = @HA where ProfileId = @Pid
GO
create procedure DeleteUserProfile @Pid int as
delete from User_Profile where ProfileId = @Pid
GO
create procedure Selecttenderdetail as
select TD.*, U.CompanyName from Tender_Details as TD inner join User_Profile as U on TD.ProfileId = U.ProfileId
GO
create procedure SelecttenderdetailAll @Eid varchar(100) as
select TD.*, C.CategoryName, SC.SubCategoryName, S.StateName, CT.CityName from Tender_Details as TD
    inner join User_Profile as U on TD.ProfileId = U.ProfileId
    inner join Tender_Category as C on TD.CategoryId = C.CategoryId
    inner join Tender_SubCategory as SC on TD.SubCategoryId = SC.SubCategoryId
    inner join State as S on TD.StateId = S.StateId
    inner join City as CT on TD.CityId = CT.CityId
    where U.EmailId = @Eid
GO
create procedure SelecttenderById @Eid varchar(100) as
select TD.* from Tender_Details as TD inner join User_Profile as U on TD.ProfileId = U.ProfileId where U.EmailId = @Eid
GO
create procedure Updatetenderdetail @Tid int, @TCode varchar(50), @Ttitle varchar(100), @UD datetime, @TImage varchar(200), @TDesc varchar(1000),
    @MCost decimal(18,2), @Pid int, @Catid int, @Scatid int, @Sid int, @Cid int, @SD datetime, @ED datetime as
update Tender_Details set TenderCode = @TCode, Title = @Ttitle, UploadDate = @UD, Image = @TImage, Description = @TDesc, Minimum_Cost = @MCost,
    ProfileId = @Pid, CategoryId = @Catid, SubCategoryId = @Scatid, StateId = @Sid, CityId = @Cid, StartingDate = @SD, EndingDate = @ED
    where TenderId = @Tid
GO
create procedure Deletetenderdetail @Tid int as
delete from Tender_Details where TenderId = @Tid
GO
create procedure SelectBid as
select TB.*, TD.Title, U.CompanyName from Tender_Bidding as TB inner join Tender_Details as TD on TB.TenderId = TD.TenderId
    inner join User_Profile as U on TB.ProfileId = U.ProfileId
GO
create procedure UpdateBid @Bid int, @Pid int, @BCost decimal(18,2), @BDate datetime as
update Tender_Bidding set ProfileId = @Pid, Bid_Cost = @BCost, Bid_Date = @BDate where BidId = @Bid
GO
create procedure DeleteBid @Bid int as
delete from Tender_Bidding where BidId = @Bid
GO
