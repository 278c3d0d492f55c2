-- Schema and seed data of the shop's database (MariaDB).
-- Core tables shared by all parts of the service first; then one section per group of controller pieces.

-- ===== Core =====
CREATE TABLE Countries (CountryId INT PRIMARY KEY, CountryName VARCHAR(100) NOT NULL);
CREATE TABLE States (StateId INT PRIMARY KEY, StateName VARCHAR(100) NOT NULL, CountryId INT NOT NULL DEFAULT 1);
CREATE TABLE Cities (CityId INT PRIMARY KEY, CityName VARCHAR(100) NOT NULL, StateId INT NOT NULL);
CREATE TABLE Pincodes (
    PinId INT PRIMARY KEY, Pincode VARCHAR(10) NOT NULL, PostOffice VARCHAR(100) NOT NULL,
    CityId INT NOT NULL, StateId INT NOT NULL
);

-- Members (FBOs) and customers: UserType 'FBO' or 'Customer'.
CREATE TABLE Members (
    FBONo VARCHAR(20) PRIMARY KEY,
    MemberId INT NOT NULL AUTO_INCREMENT UNIQUE,
    UserType VARCHAR(20) NOT NULL DEFAULT 'FBO',
    Password VARCHAR(100) NOT NULL DEFAULT '',
    Salutation VARCHAR(10) NOT NULL DEFAULT '',
    FirstName VARCHAR(100) NOT NULL DEFAULT '',
    LastName VARCHAR(100) NOT NULL DEFAULT '',
    MotherMaidenName VARCHAR(100) NOT NULL DEFAULT '',
    DateOfBirth DATE NULL,
    MaritalStatus INT NOT NULL DEFAULT 0,
    Email VARCHAR(150) NOT NULL DEFAULT '',
    Mobile1 VARCHAR(20) NOT NULL DEFAULT '',
    Mobile2 VARCHAR(20) NOT NULL DEFAULT '',
    Address1 VARCHAR(200) NOT NULL DEFAULT '',
    Address2 VARCHAR(200) NOT NULL DEFAULT '',
    Address3 VARCHAR(200) NOT NULL DEFAULT '',
    Address4 VARCHAR(200) NOT NULL DEFAULT '',
    PinId INT NULL,
    PANNo VARCHAR(20) NOT NULL DEFAULT '',
    AadharNo VARCHAR(20) NOT NULL DEFAULT '',
    SponsorNo VARCHAR(20) NULL,
    KYCStatus VARCHAR(20) NOT NULL DEFAULT 'Pending',
    Level VARCHAR(50) NOT NULL DEFAULT 'Assistant Supervisor',
    ProfilePic VARCHAR(200) NOT NULL DEFAULT '',
    StoreId INT NULL,
    PGType VARCHAR(5) NOT NULL DEFAULT '2',
    Status VARCHAR(20) NOT NULL DEFAULT 'Active',
    AgeProof VARCHAR(100) NOT NULL DEFAULT '',
    Latitude VARCHAR(30) NOT NULL DEFAULT '',
    Longitude VARCHAR(30) NOT NULL DEFAULT '',
    IpAddress VARCHAR(64) NOT NULL DEFAULT '',
    DateOfJoin DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- One-time passwords, by user and purpose (login, registration, wallet, ...).
CREATE TABLE Otps (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    UserId VARCHAR(150) NOT NULL,
    Purpose VARCHAR(30) NOT NULL,
    Otp VARCHAR(10) NOT NULL,
    ExpiresOn DATETIME NOT NULL,
    Used TINYINT NOT NULL DEFAULT 0,
    CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Login sessions: the JWT signature given at login is the session token.
CREATE TABLE UserSessions (
    UserId VARCHAR(50) NOT NULL,
    IpAddress VARCHAR(64) NOT NULL,
    LoginAs VARCHAR(20) NOT NULL,
    Token VARCHAR(200) NOT NULL,
    IsActive TINYINT NOT NULL DEFAULT 1,
    CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (UserId, IpAddress, LoginAs)
);

CREATE TABLE Categories (
    CategoryId INT PRIMARY KEY, CategoryName VARCHAR(100) NOT NULL,
    ParentId INT NULL, Image VARCHAR(200) NOT NULL DEFAULT '', SortOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE Products (
    ProductId INT PRIMARY KEY,
    MasterSKU VARCHAR(30) NOT NULL,
    DisplayName VARCHAR(150) NOT NULL,
    CategoryId INT NOT NULL,
    SubCatId INT NULL,
    ProductTypeName VARCHAR(50) NOT NULL DEFAULT 'PRODUCT',
    Description TEXT,
    ImgUrl VARCHAR(200) NOT NULL DEFAULT '',
    MRP DECIMAL(12,2) NOT NULL,
    Price DECIMAL(12,2) NOT NULL,
    CaseCreditsPerUnit DECIMAL(10,3) NOT NULL DEFAULT 0,
    Tag VARCHAR(50) NOT NULL DEFAULT '',
    TradeMarks VARCHAR(100) NOT NULL DEFAULT '',
    IsBestSeller TINYINT NOT NULL DEFAULT 0,
    Rating DECIMAL(3,1) NOT NULL DEFAULT 0,
    NETContent VARCHAR(30) NOT NULL DEFAULT '',
    IsVegetarian TINYINT NOT NULL DEFAULT 1,
    GSTPer DECIMAL(5,2) NOT NULL DEFAULT 18,
    InstructionForUse TEXT NULL,
    IsActive TINYINT NOT NULL DEFAULT 1
);

-- Stores: counters and regional distribution offices (RDOs).
CREATE TABLE Stores (
    StoreId INT PRIMARY KEY, StoreName VARCHAR(100) NOT NULL, Address VARCHAR(250) NOT NULL,
    PinId INT NULL, Mobile VARCHAR(20) NOT NULL DEFAULT '', Email VARCHAR(150) NOT NULL DEFAULT '',
    IsRDO TINYINT NOT NULL DEFAULT 1, IsActive TINYINT NOT NULL DEFAULT 1
);

-- Stock per store; BlockedQty is held for carts being paid.
CREATE TABLE Stock (
    StoreId INT NOT NULL, ProductId INT NOT NULL, Qty INT NOT NULL DEFAULT 0, BlockedQty INT NOT NULL DEFAULT 0,
    PRIMARY KEY (StoreId, ProductId)
);

CREATE TABLE ShippingAddresses (
    ShipID INT AUTO_INCREMENT PRIMARY KEY, FBONo VARCHAR(20) NOT NULL, Name VARCHAR(150) NOT NULL,
    Residence VARCHAR(250) NOT NULL DEFAULT '', MobileNo VARCHAR(20) NOT NULL DEFAULT '', Mobile2 VARCHAR(20) NOT NULL DEFAULT '',
    Email VARCHAR(150) NOT NULL DEFAULT '', PinId INT NULL, GSTIN VARCHAR(20) NOT NULL DEFAULT '',
    IsDefault TINYINT NOT NULL DEFAULT 0, IsActive TINYINT NOT NULL DEFAULT 1
);

-- Orders: Status is PENDING until paid (or at once when nothing is left to pay), then PAID; FAILED on a failed payment.
-- MopType '0' means nothing is left for a gateway to collect; PGType '2' Paytm, '3' Billdesk.
CREATE TABLE Orders (
    BillID INT AUTO_INCREMENT PRIMARY KEY,
    OrderNo VARCHAR(30) NOT NULL UNIQUE,
    FBONo VARCHAR(20) NOT NULL,
    CustID VARCHAR(20) NOT NULL,
    StoreId INT NULL,
    ShipID INT NULL,
    OrderType INT NOT NULL DEFAULT 1,
    OrderDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    BillAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    WalAmt DECIMAL(12,2) NOT NULL DEFAULT 0,
    BalPmtAmt DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalCC DECIMAL(12,3) NOT NULL DEFAULT 0,
    MopType VARCHAR(5) NOT NULL DEFAULT '1',
    PGType VARCHAR(5) NOT NULL DEFAULT '2',
    POS INT NOT NULL DEFAULT 0,
    Status VARCHAR(20) NOT NULL DEFAULT 'PENDING',
    PaidOn DATETIME NULL
);

CREATE TABLE OrderLines (
    Id INT AUTO_INCREMENT PRIMARY KEY, OrderNo VARCHAR(30) NOT NULL, ProductId INT NOT NULL,
    Qty INT NOT NULL, Price DECIMAL(12,2) NOT NULL, Amount DECIMAL(12,2) NOT NULL, CC DECIMAL(12,3) NOT NULL DEFAULT 0
);

-- Invoices raised for paid orders (and receipts for event orders).
CREATE TABLE Invoices (
    InvId INT AUTO_INCREMENT PRIMARY KEY, InvNo VARCHAR(30) NOT NULL UNIQUE, OrderNo VARCHAR(30) NOT NULL,
    InvDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, NetAmt DECIMAL(12,2) NOT NULL, ReceiptNo VARCHAR(30) NOT NULL DEFAULT '',
    InvUrl VARCHAR(250) NOT NULL DEFAULT '', DeliveryStatus VARCHAR(30) NOT NULL DEFAULT 'Processing', TrackNo VARCHAR(50) NOT NULL DEFAULT ''
);

-- Wallet movements: the balance is the sum of the DONE rows (credits positive, debits negative).
CREATE TABLE WalletTransactions (
    WalletId INT AUTO_INCREMENT PRIMARY KEY, FBONo VARCHAR(20) NOT NULL, Amount DECIMAL(12,2) NOT NULL,
    Kind VARCHAR(30) NOT NULL, Reference VARCHAR(50) NOT NULL DEFAULT '', Status VARCHAR(20) NOT NULL DEFAULT 'DONE',
    ReceiptNo VARCHAR(30) NOT NULL DEFAULT '', CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Payment gateway requests and results, as ShoppingCartService.PGTransLog receives them.
CREATE TABLE PGTransactions (
    Id INT AUTO_INCREMENT PRIMARY KEY, OrderNo VARCHAR(30) NOT NULL, MerchantId VARCHAR(50) NOT NULL DEFAULT '',
    TxnId VARCHAR(100) NOT NULL DEFAULT '', Amount VARCHAR(30) NOT NULL DEFAULT '', PayMode VARCHAR(50) NOT NULL DEFAULT '',
    GatewayName VARCHAR(50) NOT NULL DEFAULT '', BankTxnId VARCHAR(100) NOT NULL DEFAULT '', Status VARCHAR(30) NOT NULL DEFAULT '',
    RespCode VARCHAR(30) NOT NULL DEFAULT '', RespMsg VARCHAR(250) NOT NULL DEFAULT '', CustID VARCHAR(20) NOT NULL DEFAULT '',
    RequestText TEXT, Checksum TEXT, ClientInfo TEXT, ResponseText TEXT,
    CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

INSERT INTO Countries VALUES (1, 'India');
INSERT INTO States VALUES (1, 'Delhi', 1), (2, 'Maharashtra', 1), (3, 'Karnataka', 1);
INSERT INTO Cities VALUES (1, 'New Delhi', 1), (2, 'Mumbai', 2), (3, 'Pune', 2), (4, 'Bengaluru', 3);
INSERT INTO Pincodes VALUES
    (1, '110001', 'Connaught Place', 1, 1), (2, '110017', 'Malviya Nagar', 1, 1),
    (3, '400001', 'Fort', 2, 2), (4, '411001', 'Pune GPO', 3, 2), (5, '560001', 'Bengaluru GPO', 4, 3);
INSERT INTO Stores VALUES
    (1, 'Delhi RDO', '12 Barakhamba Road, New Delhi', 1, '9810000001', 'delhi.rdo@shop.test', 1, 1),
    (2, 'Mumbai RDO', '4 Marine Drive, Mumbai', 3, '9820000002', 'mumbai.rdo@shop.test', 1, 1);
-- Passwords are stored as given at registration (test1234 here).
INSERT INTO Members (FBONo, UserType, Password, Salutation, FirstName, LastName, DateOfBirth, Email, Mobile1, Address1, Address2, PinId, PANNo, AadharNo, SponsorNo, KYCStatus, StoreId, PGType, DateOfJoin) VALUES
    ('910000000001', 'FBO', 'test1234', 'Mr', 'Ravi', 'Kumar', '1980-05-01', 'ravi@shop.test', '9876543210', '1 Janpath', 'New Delhi', 1, 'ABCDE1234F', '123456789012', NULL, 'Approved', 1, '2', '2020-01-15'),
    ('910000000002', 'FBO', 'test1234', 'Ms', 'Asha', 'Rao', '1985-08-20', 'asha@shop.test', '9876500002', '7 MG Road', 'Pune', 4, 'PQRSX6789K', '210987654321', '910000000001', 'Approved', 2, '3', '2021-03-10'),
    ('CUST00000001', 'Customer', 'test1234', 'Mr', 'Vijay', 'Singh', '1990-02-02', 'vijay@shop.test', '9876500003', '3 Park Street', 'Mumbai', 3, '', '', '910000000001', 'Pending', 2, '2', '2022-06-01');
INSERT INTO Categories VALUES
    (1, 'Drinks', NULL, 'drinks.png', 1), (2, 'Personal Care', NULL, 'care.png', 2), (3, 'Nutrition', NULL, 'nutrition.png', 3),
    (4, 'Aloe Drinks', 1, 'aloe.png', 1), (5, 'Skin Care', 2, 'skin.png', 1), (6, 'Events', NULL, 'events.png', 4);
INSERT INTO Products (ProductId, MasterSKU, DisplayName, CategoryId, SubCatId, ProductTypeName, Description, ImgUrl, MRP, Price, CaseCreditsPerUnit, Tag, TradeMarks, IsBestSeller) VALUES
    (1, 'SKU001', 'Aloe Vera Gel 1L', 1, 4, 'PRODUCT', 'Stabilised aloe vera gel drink.', 'p1.png', 1900.00, 1750.00, 0.100, 'New', 'Aloe', 1),
    (2, 'SKU002', 'Aloe Berry Nectar 1L', 1, 4, 'PRODUCT', 'Aloe with cranberry and apple.', 'p2.png', 1950.00, 1800.00, 0.105, 'Offer', 'Aloe', 1),
    (3, 'SKU003', 'Aloe Moisturising Lotion', 2, 5, 'PRODUCT', 'Daily skin lotion.', 'p3.png', 1200.00, 1100.00, 0.060, '', 'Aloe', 0),
    (4, 'SKU004', 'Protein Powder', 3, NULL, 'PRODUCT', 'Soy and whey protein.', 'p4.png', 2500.00, 2300.00, 0.130, 'New', 'Fit', 1),
    (5, 'SKU005', 'Success Day Training', 6, NULL, 'EVENT / TRAINING', 'One-day training event.', 'p5.png', 500.00, 500.00, 0, '', '', 0);
INSERT INTO Stock VALUES (1, 1, 100, 0), (1, 2, 50, 0), (1, 3, 5, 0), (1, 4, 0, 0), (1, 5, 200, 0),
    (2, 1, 40, 0), (2, 2, 10, 0), (2, 3, 0, 0), (2, 4, 25, 0), (2, 5, 100, 0);
INSERT INTO ShippingAddresses (FBONo, Name, Residence, MobileNo, Email, PinId, IsDefault) VALUES
    ('910000000001', 'Ravi Kumar', '1 Janpath, New Delhi', '9876543210', 'ravi@shop.test', 1, 1),
    ('910000000002', 'Asha Rao', '7 MG Road, Pune', '9876500002', 'asha@shop.test', 4, 1);
INSERT INTO WalletTransactions (FBONo, Amount, Kind, Reference, Status, ReceiptNo) VALUES
    ('910000000001', 5000.00, 'TOPUP', 'SEED', 'DONE', 'WR0000001'),
    ('910000000002', 1000.00, 'TOPUP', 'SEED', 'DONE', 'WR0000002');

-- ===== Logins, catalogue, stores, policies, couriers (CommonController.cs, .Mail, .TrackingAndTokens) =====
-- Where a registration was made from (the application form prints it).

-- Requests of FBOs to buy more than the usual limits, with the shop's answer.
CREATE TABLE BulkApprovals (
    Id INT AUTO_INCREMENT PRIMARY KEY, RequestNo VARCHAR(20) NOT NULL, FBONo VARCHAR(20) NOT NULL, ProductId INT NOT NULL,
    Qty INT NOT NULL, Status VARCHAR(20) NOT NULL DEFAULT 'Pending', Remarks VARCHAR(250) NOT NULL DEFAULT '',
    CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The shop's policies by user type (FBO, Customer or All).
CREATE TABLE Policies (
    Pid INT PRIMARY KEY, PolicyTypeName VARCHAR(100) NOT NULL, UserType VARCHAR(20) NOT NULL,
    PolicyDescription TEXT NOT NULL, IsActive TINYINT NOT NULL DEFAULT 1
);

-- Released versions of the apps and sites (GetSystemVersion answers the newest active one).
CREATE TABLE AppVersions (
    RowId INT AUTO_INCREMENT PRIMARY KEY, IOS VARCHAR(20) NOT NULL, Android VARCHAR(20) NOT NULL, PelleNix VARCHAR(20) NOT NULL,
    ERP VARCHAR(20) NOT NULL, POS VARCHAR(20) NOT NULL, ReleaseDate DATE NOT NULL, Status VARCHAR(20) NOT NULL DEFAULT 'Active',
    IOSMessage VARCHAR(250) NOT NULL DEFAULT '', AndroidMessage VARCHAR(250) NOT NULL DEFAULT ''
);

-- Courier statuses pushed by ShipWay's webhook.
CREATE TABLE CourierWebhooks (
    Id INT AUTO_INCREMENT PRIMARY KEY, OrderNo VARCHAR(30) NOT NULL, Awbno VARCHAR(50) NOT NULL DEFAULT '',
    Carrier VARCHAR(50) NOT NULL DEFAULT '', CurrentStatus VARCHAR(50) NOT NULL DEFAULT '', Payload TEXT,
    CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

INSERT INTO BulkApprovals (RequestNo, FBONo, ProductId, Qty, Status, Remarks) VALUES
    ('BA0000001', '910000000001', 1, 60, 'Approved', 'Event stock'), ('BA0000002', '910000000001', 4, 40, 'Pending', ''),
    ('BA0000003', '910000000002', 2, 30, 'Rejected', 'Limit exceeded');
INSERT INTO Policies VALUES
    (1, 'Return Policy', 'All', 'Unopened products can be returned within 30 days of the invoice.', 1),
    (2, 'Shipping Policy', 'All', 'Orders are shipped from the nearest RDO within 2 working days.', 1),
    (3, 'Privacy Policy', 'All', 'Personal data is used only to serve your orders and account.', 1),
    (4, 'Buy-Back Policy', 'FBO', 'FBOs may return saleable stock bought in the last 12 months.', 1),
    (5, 'Customer Pricing', 'Customer', 'Customers buy at MRP; discounts apply through the sponsoring FBO.', 1);
INSERT INTO AppVersions (IOS, Android, PelleNix, ERP, POS, ReleaseDate, Status, IOSMessage, AndroidMessage) VALUES
    ('2.0.1', '2.0.3', '1.8.0', '3.1.0', '1.4.2', '2023-01-10', 'Inactive', '', ''),
    ('2.1.0', '2.1.2', '1.9.0', '3.2.0', '1.5.0', '2023-06-01', 'Active', 'Please update to iOS version 2.1.0', 'Please update to Android version 2.1.2');
-- A bill whose payment failed, and one paid through Atom whose result has not come back.
INSERT INTO Orders (OrderNo, FBONo, CustID, StoreId, OrderDate, BillAmount, BalPmtAmt, TotalCC, PGType, Status) VALUES
    ('ORDF0000001', '910000000002', '910000000002', 2, '2023-05-02 10:00:00', 3650.00, 3650.00, 0.205, '2', 'FAILED'),
    ('ORDA0000001', '910000000001', '910000000001', 1, '2023-05-03 11:00:00', 1750.00, 1750.00, 0.100, '4', 'PENDING');
INSERT INTO OrderLines (OrderNo, ProductId, Qty, Price, Amount, CC) VALUES
    ('ORDF0000001', 1, 1, 1750.00, 1750.00, 0.100), ('ORDF0000001', 2, 1, 1800.00, 1800.00, 0.105),
    ('ORDA0000001', 1, 1, 1750.00, 1750.00, 0.100);

-- ===== Registration checks, stock blocking, KYC, account (CommonController.RegistrationOtpAndStock, .MobileKycAndProfile) =====
-- Documents accepted as proof of address and/or age (Type 'Address', 'Age' or 'Both').
CREATE TABLE ProofTypes (ProofId INT PRIMARY KEY, Name VARCHAR(100) NOT NULL, Type VARCHAR(10) NOT NULL);
-- KYC documents an FBO uploaded: TypeId 1 address proof, 2 age proof, 3 scan copy of the signed form;
-- StatusId 1 submitted, 2 approved, 3 rejected.
CREATE TABLE KYCDocuments (
    FBONo VARCHAR(20) NOT NULL, TypeId INT NOT NULL, ProofId INT NULL,
    FrontFile VARCHAR(100) NOT NULL DEFAULT '', BackFile VARCHAR(100) NOT NULL DEFAULT '',
    StatusId INT NOT NULL DEFAULT 1, Remarks VARCHAR(250) NOT NULL DEFAULT '',
    PRIMARY KEY (FBONo, TypeId)
);
CREATE TABLE MemberSecurityAnswers (
    FBONo VARCHAR(20) PRIMARY KEY, QuestionId INT NOT NULL, Question VARCHAR(200) NOT NULL, Answer VARCHAR(100) NOT NULL
);
-- The app's notification setting (e.g. the device's push token) by user.
CREATE TABLE AppNotifications (
    UserId VARCHAR(50) PRIMARY KEY, AppNotification VARCHAR(250) NOT NULL, UpdatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
INSERT INTO ProofTypes VALUES
    (1, 'Aadhaar Card', 'Both'), (2, 'Passport', 'Both'), (3, 'Voter ID Card', 'Both'), (4, 'Driving Licence', 'Both'),
    (5, 'Electricity Bill', 'Address'), (6, 'Bank Passbook', 'Address'), (7, 'PAN Card', 'Age'), (8, 'Birth Certificate', 'Age');
INSERT INTO KYCDocuments (FBONo, TypeId, ProofId, FrontFile, BackFile, StatusId) VALUES
    ('910000000002', 1, 1, 'Addrprf00000000001.jpg', 'AddrprfBack0000001.jpg', 2),
    ('910000000002', 2, 7, 'Ageprf_00000000001.jpg', '', 2);
INSERT INTO MemberSecurityAnswers VALUES
    ('910000000001', 1, 'What is the name of your first school?', 'Modern School'),
    ('910000000002', 3, 'In which city were you born?', 'Pune');
-- The terms an applicant accepts when joining through the app (MObAleoStrPolicie).
CREATE TABLE JoiningTerms (TermsId INT PRIMARY KEY, PolicyDescription TEXT NOT NULL);
INSERT INTO JoiningTerms VALUES
    (1, 'An FBO buys for own use and for resale at the listed prices, keeps the KYC documents up to date and follows the store policies of the company.');
-- A member for the KYC and profile-picture tests.
INSERT INTO Members (FBONo, Password, FirstName, LastName, Email, Mobile1, PinId, StoreId) VALUES
    ('910000000031', 'test1234', 'Kiran', 'Das', 'kiran@shop.test', '9876500031', 2, 1);
-- A counter kept for the stock tests (inactive: no list shows it).
INSERT INTO Stores VALUES (31, 'Stock Test Counter', '31 Test Lane, New Delhi', 1, '', '', 0, 0);
INSERT INTO Stock VALUES (31, 1, 10, 0), (31, 2, 10, 0), (31, 3, 10, 0), (31, 4, 3, 0);

-- ===== Web orders, banners, reviews, member details (CommonController.WebOrders, .Billdesk) =====

-- Banners of the web shop's pages, shown between FromDate and ToDate.
CREATE TABLE WebBanners (
    BannerId INT AUTO_INCREMENT PRIMARY KEY, Page VARCHAR(30) NOT NULL, Title VARCHAR(150) NOT NULL, BannerImage VARCHAR(200) NOT NULL,
    LinkUrl VARCHAR(250) NOT NULL DEFAULT '', SortOrder INT NOT NULL DEFAULT 0, FromDate DATE NOT NULL, ToDate DATE NOT NULL,
    IsActive TINYINT NOT NULL DEFAULT 1
);
INSERT INTO WebBanners (Page, Title, BannerImage, LinkUrl, SortOrder, FromDate, ToDate, IsActive) VALUES
    ('Home', 'Aloe drinks week', 'banner-aloe.jpg', 'products?cat=4', 1, '2020-01-01', '2099-12-31', 1),
    ('Home', 'New protein powder', 'banner-protein.jpg', 'product?id=4', 2, '2020-01-01', '2099-12-31', 1),
    ('Home', 'Last year''s sale', 'banner-sale.jpg', 'products', 3, '2020-01-01', '2020-12-31', 1),
    ('Products', 'Skin care', 'banner-skin.jpg', 'products?cat=5', 1, '2020-01-01', '2099-12-31', 1);
-- A counter, its stock and members for the web order and profile tests (passwords test1234).
INSERT INTO Stores (StoreId, StoreName, Address, PinId, Mobile, Email, IsRDO, IsActive) VALUES (41, 'Bandra Counter', '14 Hill Road, Bandra, Mumbai', 3, '9820000041', 'bandra@shop.test', 0, 1);
INSERT INTO Stock (StoreId, ProductId, Qty, BlockedQty) VALUES (41, 1, 20, 0), (41, 2, 20, 0), (41, 3, 0, 0), (41, 5, 50, 0);
INSERT INTO Members (FBONo, UserType, Password, Salutation, FirstName, LastName, DateOfBirth, Email, Mobile1, Address1, Address2, PinId, KYCStatus, StoreId, PGType) VALUES
    ('910000000041', 'FBO', 'test1234', 'Mr', 'Karan', 'Mehta', '1982-11-03', 'karan@shop.test', '9876500041', '9 Linking Road', 'Mumbai', 3, 'Approved', 41, '2'),
    ('910000000042', 'FBO', 'test1234', 'Ms', 'Nisha', 'Iyer', '1988-04-12', 'nisha@shop.test', '9876500042', '22 Brigade Road', 'Bengaluru', 5, 'Approved', 41, '3');
INSERT INTO ShippingAddresses (FBONo, Name, Residence, MobileNo, Email, PinId, IsDefault) VALUES
    ('910000000041', 'Karan Mehta', '9 Linking Road, Mumbai', '9876500041', 'karan@shop.test', 3, 1);
INSERT INTO WalletTransactions (FBONo, Amount, Kind, Reference, Status, ReceiptNo) VALUES
    ('910000000041', 20000.00, 'TOPUP', 'SEED', 'DONE', 'WR0000041');

-- ===== Mobile login and launch screens (CommonController.MobileLogin) =====
-- Members' favourite products (also written by the favourites endpoints of CommonController.MobileLists).
CREATE TABLE Favorites (FBONo VARCHAR(20) NOT NULL, ProductId INT NOT NULL, PRIMARY KEY (FBONo, ProductId));
CREATE TABLE Banners (BannerId INT PRIMARY KEY, BannerImage VARCHAR(200) NOT NULL, SortOrder INT NOT NULL DEFAULT 0, IsActive TINYINT NOT NULL DEFAULT 1);
-- Variants: the products of one GroupId are the options of one attribute (e.g. flavour).
CREATE TABLE ProductOptions (
    OptionID INT PRIMARY KEY, GroupId INT NOT NULL, AttributeID INT NOT NULL, AttributeCode VARCHAR(20) NOT NULL,
    AttributeName VARCHAR(50) NOT NULL, OptionCode VARCHAR(20) NOT NULL, OptionValue VARCHAR(50) NOT NULL, ProductId INT NOT NULL
);
-- Documents a registering member may give as proof of address and/or age.
CREATE TABLE RegProofTypes (ProofId INT PRIMARY KEY, Name VARCHAR(100) NOT NULL, IsAddress TINYINT NOT NULL, IsAge TINYINT NOT NULL);
UPDATE Products SET Rating = 4.5, NETContent = '1 L', GSTPer = 12, InstructionForUse = 'Shake well. Take 60 ml twice a day.' WHERE ProductId IN (1, 2);
UPDATE Products SET Rating = 4.0, NETContent = '118 ml', InstructionForUse = 'Apply on clean skin.' WHERE ProductId = 3;
UPDATE Products SET Rating = 4.2, NETContent = '300 g', GSTPer = 12 WHERE ProductId = 4;
-- Members the mobile-login tests log in with (OTP login, change of password).
INSERT INTO Members (FBONo, UserType, Password, FirstName, LastName, Email, Mobile1, PinId, StoreId) VALUES
    ('910000000051', 'FBO', 'test1234', 'Kiran', 'Mehta', 'kiran@shop.test', '9876500051', 3, 2),
    ('910000000052', 'FBO', 'test1234', 'Nisha', 'Verma', 'nisha@shop.test', '9876500052', 1, 1);
INSERT INTO Favorites VALUES ('910000000051', 1), ('910000000051', 3);
INSERT INTO Banners VALUES (1, 'summer-offer.jpg', 1, 1), (2, 'new-arrivals.jpg', 2, 1), (3, 'old-campaign.jpg', 3, 0);
INSERT INTO ProductOptions VALUES (1, 1, 1, 'FLV', 'Flavour', 'ALO', 'Aloe', 1), (2, 1, 1, 'FLV', 'Flavour', 'BER', 'Berry', 2);
INSERT INTO RegProofTypes VALUES (1, 'Aadhaar Card', 1, 1), (2, 'Passport', 1, 1), (3, 'Voter ID', 1, 1),
    (4, 'Electricity Bill', 1, 0), (5, 'Birth Certificate', 0, 1), (6, 'PAN Card', 0, 1);

-- ===== Member registration, dashboard, invoices, addresses (CommonController.MemberRegistration, .RegistrationFormAndAddresses, .JoiningFormTablePdf, .JoiningFormTemplatePdf) =====

-- Registration details the app sends that the core Members table has no column for.
-- Member numbers given to new registrations.
CREATE SEQUENCE MemberNumbers START WITH 910000100001 NOCACHE;
-- The shop's figures shown on the app's dashboard and at registration (one row).
CREATE TABLE MemberAppSettings (
    PurchaseLimit VARCHAR(20) NOT NULL, MailerDispatch VARCHAR(30) NOT NULL, SaleNCPFlag VARCHAR(5) NOT NULL,
    ShopStatus VARCHAR(5) NOT NULL, ShopMsg VARCHAR(250) NOT NULL, MaxOrdLmt VARCHAR(20) NOT NULL, MaxOrdLmtMsg VARCHAR(250) NOT NULL,
    MinOrdLmtPrm VARCHAR(20) NOT NULL, MinOrdLmtPrmMsg VARCHAR(250) NOT NULL, MinOrdLmtSec VARCHAR(20) NOT NULL, MinOrdLmtSecMsg VARCHAR(250) NOT NULL,
    FboOrderElgCC VARCHAR(20) NOT NULL, FboFirstOrdCC VARCHAR(20) NOT NULL, FreeGiftPromotionFlag VARCHAR(5) NOT NULL
);
-- Notices per app page: PageID 1 home, 2 checkout, 3 cart, 4 category, 5 quick order, 6 product.
CREATE TABLE NoticeBoard (
    NoticeId INT AUTO_INCREMENT PRIMARY KEY, PageID INT NOT NULL, Route VARCHAR(50) NOT NULL, NoticeMsg VARCHAR(500) NOT NULL,
    IsActive TINYINT NOT NULL DEFAULT 1
);
CREATE TABLE EmailSubscriptions (Email VARCHAR(150) PRIMARY KEY, SubscribedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);
-- Members' reports of an offer missing from an order.
CREATE TABLE OfferMissingRequests (
    Id INT AUTO_INCREMENT PRIMARY KEY, FBONo VARCHAR(20) NOT NULL, OrderNo VARCHAR(30) NOT NULL, Remarks VARCHAR(500) NOT NULL DEFAULT '',
    Status VARCHAR(20) NOT NULL DEFAULT 'OPEN', CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
CREATE TABLE PaymentOptions (PGType VARCHAR(5) PRIMARY KEY, PGName VARCHAR(50) NOT NULL, SortOrder INT NOT NULL, IsActive TINYINT NOT NULL DEFAULT 1);

INSERT INTO MemberAppSettings VALUES ('10000', 'E-Mail', '1', '1', 'The shop is open', '50000', 'An order may not exceed Rs. 50000',
    '1000', 'The first order needs at least Rs. 1000', '500', 'A repeat order needs at least Rs. 500', '0.100', '1.000', '0');
INSERT INTO NoticeBoard (PageID, Route, NoticeMsg) VALUES
    (1, 'home', 'Welcome to the shop app'), (2, 'checkout', 'Orders placed after 6 pm ship the next day'),
    (3, 'cart', 'Stock is held for 15 minutes while you pay'), (4, 'category', 'New products every month'),
    (5, 'quickorder', 'Enter product codes to order quickly'), (6, 'product', 'Prices include GST');
INSERT INTO PaymentOptions VALUES ('2', 'Paytm', 1, 1), ('3', 'Billdesk', 2, 1), ('4', 'Atom', 3, 0);
-- Members of the member registration tests: 910000060001 with orders, invoices and bonuses; 910000060002 sponsors the test registrations.
INSERT INTO Members (FBONo, UserType, Password, Salutation, FirstName, LastName, DateOfBirth, Email, Mobile1, Address1, Address2, PinId, PANNo, AadharNo, SponsorNo, KYCStatus, Level, StoreId, DateOfJoin) VALUES
    ('910000060001', 'FBO', 'test1234', 'Mr', 'Kiran', 'Mehta', '1982-03-04', 'kiran.mehta@shop.test', '9876560001', '5 Fort Road', 'Mumbai', 3, 'KLMNO1234P', '345678901234', '910000000001', 'Approved', 'Supervisor', 2, '2020-06-01'),
    ('910000060002', 'FBO', 'test1234', 'Ms', 'Neha', 'Iyer', '1988-11-12', 'neha@shop.test', '9876560002', '9 Brigade Road', 'Bengaluru', 5, 'NEHAI1234Q', '456789012345', '910000000001', 'Approved', 'Assistant Supervisor', 1, '2021-01-05');
INSERT INTO Orders (OrderNo, FBONo, CustID, StoreId, OrderDate, BillAmount, BalPmtAmt, TotalCC, Status, PaidOn) VALUES
    ('ORD6000001', '910000060001', '910000060001', 2, NOW() - INTERVAL 1 MONTH, 3550.00, 3550.00, 0.205, 'PAID', NOW() - INTERVAL 1 MONTH),
    ('ORD6000002', '910000060001', '910000060001', 2, NOW(), 1750.00, 1750.00, 0.100, 'PAID', NOW());
INSERT INTO OrderLines (OrderNo, ProductId, Qty, Price, Amount, CC) VALUES
    ('ORD6000001', 1, 1, 1750.00, 1750.00, 0.100), ('ORD6000001', 2, 1, 1800.00, 1800.00, 0.105), ('ORD6000002', 1, 1, 1750.00, 1750.00, 0.100);
INSERT INTO Invoices (InvNo, OrderNo, InvDate, NetAmt) VALUES
    ('INV6000001', 'ORD6000001', NOW() - INTERVAL 1 MONTH, 3550.00), ('INV6000002', 'ORD6000002', NOW(), 1750.00);
INSERT INTO WalletTransactions (FBONo, Amount, Kind, Reference, CreatedOn) VALUES
    ('910000060001', 800.00, 'BONUS', 'BONUS-OLD', NOW() - INTERVAL 3 MONTH), ('910000060001', 1200.00, 'BONUS', 'BONUS-LAST', NOW() - INTERVAL 1 MONTH);

-- ===== Mobile orders, wallet, branch settings (CommonController.MobileOrders, .Wallet) =====

-- Settings of the shop's branch (wallet limits, fee, the app's wallet messages), by name.
CREATE TABLE BranchSettings (SettingName VARCHAR(60) PRIMARY KEY, SettingValue VARCHAR(250) NOT NULL);
-- Gateways the app offers (PGType as in Orders).
CREATE TABLE PaymentGateways (
    PGType VARCHAR(5) PRIMARY KEY, PGName VARCHAR(50) NOT NULL, IsActive TINYINT NOT NULL DEFAULT 1, SortOrder INT NOT NULL DEFAULT 0
);
-- The app's feature switches (StatusId 1 on, 0 off).
CREATE TABLE Features (FeatureName VARCHAR(50) PRIMARY KEY, StatusId INT NOT NULL DEFAULT 1);

INSERT INTO BranchSettings VALUES
    ('CompanyId', '1'), ('WalletMaximumValue', '50000'), ('WalletMinimumValue', '100'), ('ConvenienceFeePer', '0'),
    ('MaxLimitAlreadyReachedMsg', 'Your wallet already holds the maximum amount.'),
    ('MaxLimitReachedMsg', 'This amount would take your wallet past its maximum.'),
    ('MinLimitMsg', 'Please add at least the minimum amount.'),
    ('EmptyAmountMsg', 'Please enter an amount.'),
    ('MaxRefundAmountMsg', 'The refund cannot exceed your wallet balance.'),
    ('OtpExpiredMsg', 'The OTP has expired, please ask for a new one.'),
    ('TimeOutOtpMsg', 'The OTP is valid for 10 minutes.'),
    ('ReqRefundMsg', 'Your refund request has been registered.'),
    ('RefundModesMsg', 'Refunds are paid into your bank account.');
INSERT INTO PaymentGateways VALUES ('2', 'Paytm', 1, 1), ('3', 'Billdesk', 1, 2), ('4', 'Atom', 0, 3);
INSERT INTO Features VALUES ('Wallet', 1), ('WalletRefund', 1), ('Paytm', 1), ('Billdesk', 1), ('Events', 1), ('QuickOrder', 0);
-- Members and wallets the mobile order tests use.
INSERT INTO Members (FBONo, UserType, Password, FirstName, LastName, Email, Mobile1, Address1, Address2, PinId, StoreId, PGType) VALUES
    ('917000000001', 'FBO', 'test1234', 'Meena', 'Iyer', 'meena@shop.test', '9870000001', '5 Lodhi Road', 'New Delhi', 2, 1, '2'),
    ('917000000002', 'FBO', 'test1234', 'Kiran', 'Das', 'kiran@shop.test', '9870000002', '9 Link Road', 'Mumbai', 3, 1, '3'),
    ('917000000003', 'FBO', 'test1234', 'Arjun', 'Mehta', 'arjun@shop.test', '9870000003', '2 FC Road', 'Pune', 4, 1, '2'),
    ('917000000004', 'FBO', 'test1234', 'Hema', 'Nair', 'hema@shop.test', '9870000004', '8 Residency Road', 'Bengaluru', 5, 1, '2'),
    ('917000000005', 'FBO', 'test1234', 'Sunil', 'Joshi', 'sunil@shop.test', '9870000005', '4 Janpath', 'New Delhi', 1, 1, '2'),
    ('917000000006', 'FBO', 'test1234', 'Rekha', 'Pillai', 'rekha@shop.test', '9870000006', '6 Park Road', 'Mumbai', 3, 1, '2'),
    ('917000000007', 'FBO', 'test1234', 'Vikram', 'Shah', 'vikram@shop.test', '9870000007', '3 Ring Road', 'New Delhi', 1, 1, '2');
INSERT INTO WalletTransactions (FBONo, Amount, Kind, Reference, Status, ReceiptNo) VALUES
    ('917000000003', 3000.00, 'TOPUP', 'SEED', 'DONE', 'WR7000003'),
    ('917000000004', 2000.00, 'TOPUP', 'SEED', 'DONE', 'WR7000004'),
    ('917000000005', 1000.00, 'TOPUP', 'SEED', 'DONE', 'WR7000005'),
    ('917000000006', 500.00, 'TOPUP', 'SEED', 'DONE', 'WR7000006'),
    ('917000000007', 2000.00, 'TOPUP', 'SEED', 'DONE', 'WR7000007');

-- ===== Category filters, favourites, reviews, wallet desk, member lists (CommonController.MobileLists) =====
CREATE TABLE ProductSizes (SizesId INT PRIMARY KEY, SizesName VARCHAR(50) NOT NULL);
-- One rating (1 to 5) and review per member and product.
CREATE TABLE ProductReviews (
    ReviewId INT AUTO_INCREMENT PRIMARY KEY, ProductId INT NOT NULL, FBONo VARCHAR(20) NOT NULL, Ratings INT NOT NULL,
    Reviews VARCHAR(150) NOT NULL DEFAULT '', Comments TEXT, ReviewDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    UNIQUE KEY (ProductId, FBONo)
);
INSERT INTO ProductSizes VALUES (1, '100 ml'), (2, '500 ml'), (3, '1 L'), (4, '500 g');
INSERT INTO Members (FBONo, UserType, Password, Salutation, FirstName, LastName, DateOfBirth, Email, Mobile1, Address1, Address2, PinId, PANNo, AadharNo, SponsorNo, KYCStatus, StoreId, PGType) VALUES
    ('910000000801', 'FBO', 'Leaf#Green9', 'Mr', 'Mohan', 'Das', '1979-11-11', 'mohan@shop.test', '9876500801', '8 Lodhi Road', 'New Delhi', 2, 'MOHAN8001D', '801801801801', '910000000001', 'Approved', 1, '2');
INSERT INTO ProductReviews (ProductId, FBONo, Ratings, Reviews, Comments) VALUES
    (2, '910000000001', 5, 'Great taste', 'My family loves it.'), (2, '910000000002', 4, 'Good', 'A bit sweet.');
INSERT INTO BulkApprovals (RequestNo, FBONo, ProductId, Qty, Status, Remarks) VALUES
    ('BA8000001', '910000000801', 1, 20, 'Approved', 'Training event'), ('BA8000002', '910000000801', 2, 10, 'Pending', '');
INSERT INTO Orders (OrderNo, FBONo, CustID, StoreId, OrderType, BillAmount, BalPmtAmt, TotalCC, Status, PaidOn) VALUES
    ('ORD8000001', '910000000801', '910000000801', 1, 1, 3550.00, 3550.00, 0.205, 'PAID', NOW());
INSERT INTO OrderLines (OrderNo, ProductId, Qty, Price, Amount, CC) VALUES
    ('ORD8000001', 1, 1, 1750.00, 1750.00, 0.100), ('ORD8000001', 2, 1, 1800.00, 1800.00, 0.105);
INSERT INTO Invoices (InvNo, OrderNo, NetAmt, ReceiptNo, InvUrl, DeliveryStatus, TrackNo) VALUES
    ('INV8000001', 'ORD8000001', 3550.00, 'RC8000001', 'Invoice/8000001', 'Shipped', 'AWB8000001');
INSERT INTO WalletTransactions (FBONo, Amount, Kind, Reference, Status, ReceiptNo, CreatedOn) VALUES
    ('910000000801', 2000.00, 'TOPUP', 'SEED', 'DONE', 'WR8000001', NOW() - INTERVAL 1 YEAR),
    ('910000000801', 500.00, 'TOPUP', 'SEED', 'DONE', 'WR8000002', NOW());

-- ===== PAN check (CommonController.PanCheck) =====
-- Lists of the registration form that MOBPancheck returns.
CREATE TABLE FboDispatchModes (Did INT PRIMARY KEY, Name VARCHAR(100) NOT NULL);
CREATE TABLE FboSecuQuestions (SQId INT PRIMARY KEY, Question VARCHAR(200) NOT NULL);
CREATE TABLE Nationalities (Code VARCHAR(5) PRIMARY KEY, Name VARCHAR(100) NOT NULL);
CREATE TABLE NationalityOthers (NOId INT PRIMARY KEY, Name VARCHAR(100) NOT NULL);
INSERT INTO FboDispatchModes VALUES (1, 'Courier to my address'), (2, 'Collect at the RDO');
INSERT INTO FboSecuQuestions VALUES (1, 'What is your mother''s maiden name?'), (2, 'What was the name of your first school?'),
    (3, 'In which city were you born?');
INSERT INTO Nationalities VALUES ('IN', 'Indian'), ('NP', 'Nepalese'), ('OT', 'Others');
INSERT INTO NationalityOthers VALUES (1, 'Non-Resident Indian'), (2, 'Overseas Citizen of India'), (3, 'Foreign National');

-- ===== Support tickets, seller search, stock limits (CommonController.Support) =====
CREATE TABLE QueryTypes (QueryTypeId INT PRIMARY KEY, QueryType VARCHAR(100) NOT NULL, ParentId INT NULL);
CREATE TABLE DocumentList (DocumentId INT PRIMARY KEY, DocumentName VARCHAR(100) NOT NULL, IsMandatory TINYINT NOT NULL DEFAULT 0);
CREATE TABLE CustomerTickets (
    CustomerTicketID INT AUTO_INCREMENT PRIMARY KEY, TicketNumber VARCHAR(20) NOT NULL DEFAULT '', FBONumber VARCHAR(20) NULL,
    Name VARCHAR(150) NOT NULL, EmailId VARCHAR(150) NOT NULL, MobileNumber VARCHAR(20) NOT NULL, QueryTypeId INT NOT NULL,
    SubQueryId INT NOT NULL, Description TEXT NOT NULL, EmailSent TINYINT NOT NULL DEFAULT 0,
    CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
-- What a member may buy of a product per month (MaxAllowedQty, paid and unpaid orders together; Approved BulkApprovals
-- add to it) and hold in unpaid orders.
CREATE TABLE ProductQtyLimits (ProductId INT PRIMARY KEY, MaxAllowedQty INT NOT NULL, MaxReservedQty INT NOT NULL);
INSERT INTO QueryTypes VALUES
    (1, 'Orders', NULL), (2, 'Wallet', NULL), (3, 'Registration', NULL),
    (11, 'Order not delivered', 1), (12, 'Wrong product received', 1), (21, 'Wallet refund', 2), (22, 'Wallet top-up failed', 2),
    (31, 'KYC documents', 3);
INSERT INTO DocumentList VALUES (1, 'PAN Card', 1), (2, 'Aadhaar Card', 1), (3, 'Passport', 0), (4, 'Voter ID', 0), (5, 'Bank Passbook', 0);
INSERT INTO ProductQtyLimits VALUES (1, 10, 4), (2, 6, 3), (4, 4, 2);
INSERT INTO Members (FBONo, UserType, Password, Salutation, FirstName, LastName, DateOfBirth, Email, Mobile1, Address1, Address2, PinId, PANNo, AadharNo, SponsorNo, KYCStatus, StoreId, PGType) VALUES
    ('910000001001', 'FBO', 'Sun#Rise75', 'Ms', 'Lata', 'Menon', '1988-04-04', 'lata@shop.test', '9876501001', '5 Brigade Road', 'Bengaluru', 5, 'LATAM1001K', '100110011001', '910000000002', 'Approved', 2, '2'),
    ('910000001002', 'FBO', 'Menon@2024', 'Mr', 'Karan', 'Menon', '1990-01-01', 'karan@shop.test', '9876501002', '6 Brigade Road', 'Bengaluru', 5, '', '', '910000000002', 'Pending', 2, '2');
INSERT INTO ShippingAddresses (FBONo, Name, Residence, MobileNo, Email, PinId, IsDefault) VALUES
    ('910000001001', 'Lata Menon', '5 Brigade Road, Bengaluru', '9876501001', 'lata@shop.test', 5, 1);
INSERT INTO Orders (OrderNo, FBONo, CustID, StoreId, OrderType, BillAmount, BalPmtAmt, TotalCC, Status, PaidOn) VALUES
    ('ORD1000001', '910000001001', '910000001001', 2, 1, 5250.00, 5250.00, 0.300, 'PAID', NOW()),
    ('ORD1000002', '910000001001', '910000001001', 2, 1, 3500.00, 3500.00, 0.200, 'PENDING', NULL);
INSERT INTO OrderLines (OrderNo, ProductId, Qty, Price, Amount, CC) VALUES
    ('ORD1000001', 1, 3, 1750.00, 5250.00, 0.300), ('ORD1000002', 1, 2, 1750.00, 3500.00, 0.200);
INSERT INTO Invoices (InvNo, OrderNo, NetAmt, ReceiptNo, InvUrl) VALUES ('INV1000001', 'ORD1000001', 5250.00, 'RC1000001', 'Invoice/1000001');

-- ===== Payment results (PaymentGatewayController) =====

-- Free-gift promotion: an FBO's paid order of at least MinCC case credits earns a free gift (FreeGiftEmail).
CREATE TABLE FreeGiftPromotions (PromoId INT PRIMARY KEY, MinCC DECIMAL(12,3) NOT NULL, IsActive TINYINT NOT NULL DEFAULT 1);
-- Stockists' payment requests paid through Paytm (CRReturnResponsePAYTM): OrderType 1 super-stockist e-wallet,
-- 2 stockist e-wallet, 3 stockist security deposit.
CREATE TABLE StoreRequests (
    BillID INT AUTO_INCREMENT PRIMARY KEY, OrderNo VARCHAR(30) NOT NULL UNIQUE, StoreId INT NOT NULL, OrderType INT NOT NULL,
    Amount DECIMAL(12,2) NOT NULL, Status VARCHAR(20) NOT NULL DEFAULT 'PENDING', PaidOn DATETIME NULL
);
INSERT INTO FreeGiftPromotions VALUES (1, 0.300, 1), (2, 1.000, 0);
INSERT INTO StoreRequests (OrderNo, StoreId, OrderType, Amount) VALUES
    ('SR0000001', 1, 1, 25000.00), ('SR0000002', 2, 2, 10000.00), ('SR0000003', 2, 3, 50000.00), ('SR0000004', 1, 2, 5000.00);
-- Members for the payment-result tests: 910000000111 (Delhi RDO, Paytm, wallet 3000), 910000000112 (Mumbai RDO, Billdesk).
INSERT INTO Members (FBONo, UserType, Password, Salutation, FirstName, LastName, Email, Mobile1, Address1, Address2, PinId, KYCStatus, StoreId, PGType) VALUES
    ('910000000111', 'FBO', 'test1234', 'Ms', 'Meera', 'Iyer', 'meera@shop.test', '9876500111', '21 Lodhi Road', 'New Delhi', 2, 'Approved', 1, '2'),
    ('910000000112', 'FBO', 'test1234', 'Mr', 'Kiran', 'Shah', 'kiran@shop.test', '9876500112', '9 Hill Road', 'Mumbai', 3, 'Approved', 2, '3');
INSERT INTO ShippingAddresses (FBONo, Name, Residence, MobileNo, Email, PinId, IsDefault) VALUES
    ('910000000111', 'Meera Iyer', '21 Lodhi Road, New Delhi', '9876500111', 'meera@shop.test', 2, 1),
    ('910000000112', 'Kiran Shah', '9 Hill Road, Mumbai', '9876500112', 'kiran@shop.test', 3, 1);
INSERT INTO WalletTransactions (FBONo, Amount, Kind, Reference, Status, ReceiptNo) VALUES ('910000000111', 3000.00, 'TOPUP', 'SEED', 'DONE', '');
-- Counter 111: stock only the failed-payment test orders from.
INSERT INTO Stores (StoreId, StoreName, Address, PinId, Mobile, Email, IsRDO, IsActive) VALUES (111, 'Lodhi Road Counter', '21 Lodhi Road, New Delhi', 1, '', '', 0, 1);
INSERT INTO Stock (StoreId, ProductId, Qty, BlockedQty) VALUES (111, 1, 10, 0), (111, 2, 10, 0);

