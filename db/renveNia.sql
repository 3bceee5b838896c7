-- renveNia CMS database schema (T-SQL, SQL Server).
-- A new, empty database gets this script first: it creates the tables
-- and the built-in system administrator account.

-- Back-office accounts
CREATE TABLE [renveNia_Admin] (
    [AdminID] INT IDENTITY(1,1) PRIMARY KEY,
    [IsSystem] INT NOT NULL DEFAULT 0,
    [Email] NVARCHAR(255) NOT NULL DEFAULT '',
    [Password] NVARCHAR(64) NOT NULL DEFAULT '',
    [Purview] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [LoginIP] NVARCHAR(64) NOT NULL DEFAULT '',
    [LoginTime] DATETIME NULL
);

-- Advert boards (positions)
CREATE TABLE [renveNia_AdvBoard] (
    [BoardID] INT IDENTITY(1,1) PRIMARY KEY,
    [BoardName] NVARCHAR(255) NOT NULL DEFAULT '',
    [ShowType] INT NOT NULL DEFAULT 0,
    [BoardWidth] INT NOT NULL DEFAULT 0,
    [BoardHeigh] INT NOT NULL DEFAULT 0
);

-- Adverts shown on a board
CREATE TABLE [renveNia_Advert] (
    [AdvertID] INT IDENTITY(1,1) PRIMARY KEY,
    [BoardID] INT NOT NULL DEFAULT 0,
    [OrderID] INT NOT NULL DEFAULT 0,
    [IsLocked] INT NOT NULL DEFAULT 0,
    [AdvertName] NVARCHAR(255) NOT NULL DEFAULT '',
    [AdvertPic] NVARCHAR(500) NOT NULL DEFAULT '',
    [NavigateUrl] NVARCHAR(500) NOT NULL DEFAULT ''
);

-- Site columns (channels)
CREATE TABLE [renveNia_Column] (
    [ColumnID] INT IDENTITY(1,1) PRIMARY KEY,
    [IsLocked] INT NOT NULL DEFAULT 0,
    [ParentID] INT NOT NULL DEFAULT 0,
    [Depth] INT NOT NULL DEFAULT 0,
    [OrderID] INT NOT NULL DEFAULT 0,
    [ColumnType] INT NOT NULL DEFAULT 0,
    [ColumnName] NVARCHAR(255) NOT NULL DEFAULT '',
    [ColumnDir] NVARCHAR(255) NOT NULL DEFAULT '',
    [ColumnTemplate] NVARCHAR(255) NOT NULL DEFAULT '',
    [InfoTemplate] NVARCHAR(255) NOT NULL DEFAULT '',
    [ColumnItem] NVARCHAR(255) NOT NULL DEFAULT '',
    [ColumnPic] NVARCHAR(500) NOT NULL DEFAULT '',
    [Readme] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [IsOnTop] INT NOT NULL DEFAULT 0,
    [Keywords] NVARCHAR(500) NOT NULL DEFAULT '',
    [Description] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [ExtLink] NVARCHAR(500) NOT NULL DEFAULT '',
    [VisitURL] NVARCHAR(500) NOT NULL DEFAULT '',
    [arrChildID] NVARCHAR(MAX) NOT NULL DEFAULT ''
);

-- Comments on articles
CREATE TABLE [renveNia_Comment] (
    [CommentID] INT IDENTITY(1,1) PRIMARY KEY,
    [InfoID] INT NOT NULL DEFAULT 0,
    [IsAudit] INT NOT NULL DEFAULT 0,
    [Nickname] NVARCHAR(255) NOT NULL DEFAULT '',
    [Email] NVARCHAR(255) NOT NULL DEFAULT '',
    [Content] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [IsElite] INT NOT NULL DEFAULT 0,
    [PubIP] NVARCHAR(64) NOT NULL DEFAULT '',
    [AddTime] DATETIME NULL,
    [Inputer] NVARCHAR(255) NOT NULL DEFAULT ''
);

-- Database backup records (DbName holds the backup day as 'yyyy-MM-dd' text)
CREATE TABLE [renveNia_Database] (
    [DbID] INT IDENTITY(1,1) PRIMARY KEY,
    [DbName] NVARCHAR(255) NOT NULL DEFAULT '',
    [DbPath] NVARCHAR(500) NOT NULL DEFAULT '',
    [AddTime] DATETIME NULL
);

-- Failed login counters per e-mail and IP
CREATE TABLE [renveNia_Fail] (
    [Email] NVARCHAR(255) NOT NULL DEFAULT '',
    [LoginIP] NVARCHAR(64) NOT NULL DEFAULT '',
    [LoginTime] DATETIME NULL,
    [FailNum] INT NOT NULL DEFAULT 0
);

-- Articles
CREATE TABLE [renveNia_Info] (
    [InfoID] INT IDENTITY(1,1) PRIMARY KEY,
    [ColumnID] INT NOT NULL DEFAULT 0,
    [ASpecialID] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [IsAudit] INT NOT NULL DEFAULT 0,
    [OrderID] INT NOT NULL DEFAULT 0,
    [TitleColor] NVARCHAR(50) NOT NULL DEFAULT '',
    [Title] NVARCHAR(255) NOT NULL DEFAULT '',
    [SubTitle] NVARCHAR(255) NOT NULL DEFAULT '',
    [InfoPic] NVARCHAR(500) NOT NULL DEFAULT '',
    [Intro] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [Content] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [AnnexPath] NVARCHAR(500) NOT NULL DEFAULT '',
    [Author] NVARCHAR(255) NOT NULL DEFAULT '',
    [CopyFrom] NVARCHAR(255) NOT NULL DEFAULT '',
    [IsTop] INT NOT NULL DEFAULT 0,
    [IsElite] INT NOT NULL DEFAULT 0,
    [IsPic] INT NOT NULL DEFAULT 0,
    [IsComment] INT NOT NULL DEFAULT 0,
    [PubTime] DATETIME NULL,
    [Keywords] NVARCHAR(500) NOT NULL DEFAULT '',
    [Description] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [AddTime] DATETIME NULL,
    [ViewTime] DATETIME NULL,
    [CommentTime] DATETIME NULL,
    [ViewCount] INT NOT NULL DEFAULT 0,
    [CommentCount] INT NOT NULL DEFAULT 0,
    [TotalPoint] INT NOT NULL DEFAULT 0,
    [ExtLink] NVARCHAR(500) NOT NULL DEFAULT '',
    [VisitURL] NVARCHAR(500) NOT NULL DEFAULT '',
    [Deleted] INT NOT NULL DEFAULT 0,
    [PubIP] NVARCHAR(64) NOT NULL DEFAULT '',
    [Inputer] NVARCHAR(255) NOT NULL DEFAULT ''
);

-- Search keywords
CREATE TABLE [renveNia_Keyword] (
    [IsElite] INT NOT NULL DEFAULT 0,
    [KeyText] NVARCHAR(255) NOT NULL DEFAULT '',
    [Hits] INT NOT NULL DEFAULT 0,
    [AddTime] DATETIME NULL,
    [UpdateTime] DATETIME NULL
);

-- Custom template labels
CREATE TABLE [renveNia_Label] (
    [LabelID] INT IDENTITY(1,1) PRIMARY KEY,
    [LabelName] NVARCHAR(255) NOT NULL DEFAULT '',
    [LabelContent] NVARCHAR(MAX) NOT NULL DEFAULT ''
);

-- Guestbook messages
CREATE TABLE [renveNia_Msg] (
    [MsgID] INT IDENTITY(1,1) PRIMARY KEY,
    [IsAudit] INT NOT NULL DEFAULT 0,
    [Nickname] NVARCHAR(255) NOT NULL DEFAULT '',
    [Email] NVARCHAR(255) NOT NULL DEFAULT '',
    [Content] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [TrueName] NVARCHAR(255) NOT NULL DEFAULT '',
    [TrueTel] NVARCHAR(64) NOT NULL DEFAULT '',
    [PubIP] NVARCHAR(64) NOT NULL DEFAULT '',
    [AddTime] DATETIME NULL,
    [Inputer] NVARCHAR(255) NOT NULL DEFAULT ''
);

-- Logged-in back-office sessions
CREATE TABLE [renveNia_Online] (
    [Email] NVARCHAR(255) NOT NULL DEFAULT '',
    [OSessionID] NVARCHAR(255) NOT NULL DEFAULT '',
    [LoginIP] NVARCHAR(64) NOT NULL DEFAULT '',
    [LoginTime] DATETIME NULL,
    [UpdateTime] DATETIME NULL
);

-- Specials (topics); articles refer to them through renveNia_Info.ASpecialID ('H3Z,H5Z')
CREATE TABLE [renveNia_Special] (
    [SpecialID] INT IDENTITY(1,1) PRIMARY KEY,
    [IsLocked] INT NOT NULL DEFAULT 0,
    [OrderID] INT NOT NULL DEFAULT 0,
    [SpecialName] NVARCHAR(255) NOT NULL DEFAULT '',
    [SpecialDir] NVARCHAR(255) NOT NULL DEFAULT '',
    [SpecialTemplate] NVARCHAR(255) NOT NULL DEFAULT '',
    [SpecialPic] NVARCHAR(500) NOT NULL DEFAULT '',
    [Readme] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [IsElite] INT NOT NULL DEFAULT 0,
    [AddTime] DATETIME NULL,
    [Keywords] NVARCHAR(500) NOT NULL DEFAULT '',
    [Description] NVARCHAR(MAX) NOT NULL DEFAULT '',
    [VisitURL] NVARCHAR(500) NOT NULL DEFAULT ''
);

-- System administrator (password 123456, stored as uppercase hex MD5)
INSERT INTO [renveNia_Admin] ([IsSystem], [Email], [Password], [Purview], [LoginIP])
VALUES (1, 'admin@renvenia.local', 'E10ADC3949BA59ABBE56E057F20F883E', '', '');
