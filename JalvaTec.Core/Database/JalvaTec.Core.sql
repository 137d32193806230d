-- JalvaTec.Core database objects (SQL Server, T-SQL; run with sqlcmd or SSMS in the database named by
-- the connection string). Safe to run again: tables are created when missing, views and procedures
-- are dropped and created.
--
-- Globalization manager (DBGlobalizationStore, ResourcesCultureManager, GlobalizationSettings):
--   Namespaces       one row per namespace name ("JalvaTec.Core", ...); add them by INSERT. Namespace
--                    filters take a name prefix: "JalvaTec" also reads "JalvaTec.Core".
--   Cultures         registered cultures, CultureID = LCID (proc_Culture_SET).
--   Resources        one key per resource, typed 1 Concept, 2 String, 3 Event, in one namespace.
--   ResourceCulture{Concept,String,Event}
--                    the texts of a resource in one culture. The neutral culture is pt-BR (LCID
--                    1046), as in ResourcesCultureManager.
--   @NamespacesList  comma-separated NamespaceIDs ("1,4,7"): a resource is moved to @NamespaceID only
--                    from one of these namespaces (any namespace when empty).
--   The _SET procedures (CSV import) write a translation only while the neutral texts sent along are
--   still the stored ones, and return 1 (written) or 0.
--
-- DataAccess (DataBaseHelper.ExecuteView): proc_Paging_RetrieveRows and proc_Paging_RowsCount page and
-- count any table or view; table, key, filter and sort come as SQL text.

-- Tables ----------------------------------------------------------------------------------------------

IF OBJECT_ID('Namespaces', 'U') IS NULL
CREATE TABLE Namespaces (
    NamespaceID   INT IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    NamespaceName NVARCHAR(256) NOT NULL UNIQUE
)
GO

IF OBJECT_ID('Cultures', 'U') IS NULL
CREATE TABLE Cultures (
    CultureID   INT NOT NULL PRIMARY KEY,
    CultureInfo NVARCHAR(20) NOT NULL,
    Description NVARCHAR(100) NOT NULL
)
GO

IF OBJECT_ID('Resources', 'U') IS NULL
CREATE TABLE Resources (
    ResourceID   INT IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    ResourceKey  NVARCHAR(256) NOT NULL,
    ResourceType SMALLINT NOT NULL,
    NamespaceID  INT NOT NULL REFERENCES Namespaces (NamespaceID)
)
GO

IF OBJECT_ID('ResourceCultureConcept', 'U') IS NULL
CREATE TABLE ResourceCultureConcept (
    ResourceID      INT NOT NULL REFERENCES Resources (ResourceID) ON DELETE CASCADE,
    CultureID       INT NOT NULL,
    ShortName       NVARCHAR(256) NOT NULL DEFAULT '',
    ShortNamePlural NVARCHAR(256) NOT NULL DEFAULT '',
    FullName        NVARCHAR(512) NOT NULL DEFAULT '',
    FullNamePlural  NVARCHAR(512) NOT NULL DEFAULT '',
    Explanation     NVARCHAR(MAX) NOT NULL DEFAULT '',
    PRIMARY KEY (ResourceID, CultureID)
)
GO

IF OBJECT_ID('ResourceCultureString', 'U') IS NULL
CREATE TABLE ResourceCultureString (
    ResourceID INT NOT NULL REFERENCES Resources (ResourceID) ON DELETE CASCADE,
    CultureID  INT NOT NULL,
    StringText NVARCHAR(MAX) NOT NULL DEFAULT '',
    PRIMARY KEY (ResourceID, CultureID)
)
GO

IF OBJECT_ID('ResourceCultureEvent', 'U') IS NULL
CREATE TABLE ResourceCultureEvent (
    ResourceID     INT NOT NULL REFERENCES Resources (ResourceID) ON DELETE CASCADE,
    CultureID      INT NOT NULL,
    EventNumber    INT NOT NULL DEFAULT 0,
    EventMessage   NVARCHAR(MAX) NOT NULL DEFAULT '',
    EventHelpLink  NVARCHAR(512) NOT NULL DEFAULT '',
    EventEntryType INT NOT NULL DEFAULT 4,
    EventLevel     TINYINT NOT NULL DEFAULT 6,
    PRIMARY KEY (ResourceID, CultureID)
)
GO

-- Views -----------------------------------------------------------------------------------------------

IF OBJECT_ID('View_Resources_Translation', 'V') IS NOT NULL DROP VIEW View_Resources_Translation
GO
-- Every resource with its neutral (pt-BR) text.
CREATE VIEW View_Resources_Translation AS
SELECT r.ResourceID, r.ResourceKey, r.ResourceType, r.NamespaceID, n.NamespaceName,
       COALESCE(c.ShortName, s.StringText, e.EventMessage) AS NeutralText
FROM Resources r
INNER JOIN Namespaces n ON n.NamespaceID = r.NamespaceID
LEFT JOIN ResourceCultureConcept c ON c.ResourceID = r.ResourceID AND c.CultureID = 1046
LEFT JOIN ResourceCultureString s ON s.ResourceID = r.ResourceID AND s.CultureID = 1046
LEFT JOIN ResourceCultureEvent e ON e.ResourceID = r.ResourceID AND e.CultureID = 1046
GO

IF OBJECT_ID('View_Resources_PreviewString', 'V') IS NOT NULL DROP VIEW View_Resources_PreviewString
GO
-- The string resources with their neutral (pt-BR) text.
CREATE VIEW View_Resources_PreviewString AS
SELECT r.ResourceID, r.ResourceKey, r.NamespaceID, n.NamespaceName, s.StringText
FROM Resources r
INNER JOIN Namespaces n ON n.NamespaceID = r.NamespaceID
LEFT JOIN ResourceCultureString s ON s.ResourceID = r.ResourceID AND s.CultureID = 1046
WHERE r.ResourceType = 2
GO

-- Namespaces and cultures -----------------------------------------------------------------------------

IF OBJECT_ID('proc_Namespaces_RetrieveID', 'P') IS NOT NULL DROP PROCEDURE proc_Namespaces_RetrieveID
GO
CREATE PROCEDURE proc_Namespaces_RetrieveID
    @NamespaceName NVARCHAR(256)
AS
SET NOCOUNT ON
SELECT NamespaceID FROM Namespaces WHERE NamespaceName = @NamespaceName
GO

IF OBJECT_ID('proc_Culture_SET', 'P') IS NOT NULL DROP PROCEDURE proc_Culture_SET
GO
CREATE PROCEDURE proc_Culture_SET
    @CultureID   INT,
    @CultureInfo NVARCHAR(20),
    @Description NVARCHAR(100)
AS
SET NOCOUNT ON
UPDATE Cultures SET CultureInfo = @CultureInfo, Description = @Description WHERE CultureID = @CultureID
IF @@ROWCOUNT = 0
    INSERT INTO Cultures (CultureID, CultureInfo, Description) VALUES (@CultureID, @CultureInfo, @Description)
SELECT @CultureID
GO

-- Reading one culture (ResourcesCultureDataset) -------------------------------------------------------

IF OBJECT_ID('proc_Resources_Retrieve', 'P') IS NOT NULL DROP PROCEDURE proc_Resources_Retrieve
GO
-- All resources of the namespace; the culture tables below hold the ones translated in @CultureID.
CREATE PROCEDURE proc_Resources_Retrieve
    @CultureID     INT,
    @NamespaceName NVARCHAR(256)
AS
SET NOCOUNT ON
SELECT r.ResourceID, r.ResourceKey, r.ResourceType
FROM Resources r
INNER JOIN Namespaces n ON n.NamespaceID = r.NamespaceID
WHERE n.NamespaceName LIKE @NamespaceName + '%'
ORDER BY r.ResourceID
GO

IF OBJECT_ID('proc_ResourceCultureConcept_Retrieve', 'P') IS NOT NULL DROP PROCEDURE proc_ResourceCultureConcept_Retrieve
GO
CREATE PROCEDURE proc_ResourceCultureConcept_Retrieve
    @CultureID     INT,
    @NamespaceName NVARCHAR(256)
AS
SET NOCOUNT ON
SELECT c.ResourceID, c.ShortName, c.ShortNamePlural, c.FullName, c.FullNamePlural, c.Explanation
FROM ResourceCultureConcept c
INNER JOIN Resources r ON r.ResourceID = c.ResourceID
INNER JOIN Namespaces n ON n.NamespaceID = r.NamespaceID
WHERE c.CultureID = @CultureID AND n.NamespaceName LIKE @NamespaceName + '%'
GO

IF OBJECT_ID('proc_ResourceCultureString_Retrieve', 'P') IS NOT NULL DROP PROCEDURE proc_ResourceCultureString_Retrieve
GO
CREATE PROCEDURE proc_ResourceCultureString_Retrieve
    @CultureID     INT,
    @NamespaceName NVARCHAR(256)
AS
SET NOCOUNT ON
SELECT s.ResourceID, s.StringText
FROM ResourceCultureString s
INNER JOIN Resources r ON r.ResourceID = s.ResourceID
INNER JOIN Namespaces n ON n.NamespaceID = r.NamespaceID
WHERE s.CultureID = @CultureID AND n.NamespaceName LIKE @NamespaceName + '%'
GO

IF OBJECT_ID('proc_ResourceCultureEvent_Retrieve', 'P') IS NOT NULL DROP PROCEDURE proc_ResourceCultureEvent_Retrieve
GO
CREATE PROCEDURE proc_ResourceCultureEvent_Retrieve
    @CultureID     INT,
    @NamespaceName NVARCHAR(256)
AS
SET NOCOUNT ON
SELECT e.ResourceID, e.EventNumber, e.EventMessage, e.EventHelpLink, e.EventEntryType, e.EventLevel
FROM ResourceCultureEvent e
INNER JOIN Resources r ON r.ResourceID = e.ResourceID
INNER JOIN Namespaces n ON n.NamespaceID = r.NamespaceID
WHERE e.CultureID = @CultureID AND n.NamespaceName LIKE @NamespaceName + '%'
GO

-- Saving a dataset (DBGlobalizationStore.UpdateResources) ---------------------------------------------

IF OBJECT_ID('proc_Resources_Insert', 'P') IS NOT NULL DROP PROCEDURE proc_Resources_Insert
GO
-- Returns the new ResourceID.
CREATE PROCEDURE proc_Resources_Insert
    @ResourceKey    NVARCHAR(256),
    @ResourceType   SMALLINT,
    @NamespaceID    INT,
    @NamespacesList NVARCHAR(MAX)
AS
SET NOCOUNT ON
INSERT INTO Resources (ResourceKey, ResourceType, NamespaceID) VALUES (@ResourceKey, @ResourceType, @NamespaceID)
SELECT CAST(SCOPE_IDENTITY() AS INT)
GO

IF OBJECT_ID('proc_Resources_Remove', 'P') IS NOT NULL DROP PROCEDURE proc_Resources_Remove
GO
-- Removes the resource and (ON DELETE CASCADE) its texts in every culture; returns the ResourceID.
CREATE PROCEDURE proc_Resources_Remove
    @ResourceID INT
AS
SET NOCOUNT ON
DELETE FROM Resources WHERE ResourceID = @ResourceID
SELECT @ResourceID
GO

IF OBJECT_ID('proc_Resources_NamespaceUpdate', 'P') IS NOT NULL DROP PROCEDURE proc_Resources_NamespaceUpdate
GO
CREATE PROCEDURE proc_Resources_NamespaceUpdate
    @ResourceID     INT,
    @NamespaceID    INT,
    @NamespacesList NVARCHAR(MAX)
AS
SET NOCOUNT ON
UPDATE Resources SET NamespaceID = @NamespaceID
WHERE ResourceID = @ResourceID
  AND (ISNULL(@NamespacesList, '') = ''
       OR ',' + REPLACE(@NamespacesList, ' ', '') + ',' LIKE '%,' + CAST(NamespaceID AS NVARCHAR(12)) + ',%')
GO

IF OBJECT_ID('proc_ResourceCultureConcept_Update', 'P') IS NOT NULL DROP PROCEDURE proc_ResourceCultureConcept_Update
GO
CREATE PROCEDURE proc_ResourceCultureConcept_Update
    @ResourceID      INT,
    @CultureID       INT,
    @ShortName       NVARCHAR(256),
    @ShortNamePlural NVARCHAR(256),
    @FullName        NVARCHAR(512),
    @FullNamePlural  NVARCHAR(512),
    @Explanation     NVARCHAR(MAX)
AS
SET NOCOUNT ON
UPDATE ResourceCultureConcept
SET ShortName = @ShortName, ShortNamePlural = @ShortNamePlural, FullName = @FullName,
    FullNamePlural = @FullNamePlural, Explanation = @Explanation
WHERE ResourceID = @ResourceID AND CultureID = @CultureID
IF @@ROWCOUNT = 0
    INSERT INTO ResourceCultureConcept (ResourceID, CultureID, ShortName, ShortNamePlural, FullName, FullNamePlural, Explanation)
    VALUES (@ResourceID, @CultureID, @ShortName, @ShortNamePlural, @FullName, @FullNamePlural, @Explanation)
GO

IF OBJECT_ID('proc_ResourceCultureString_Update', 'P') IS NOT NULL DROP PROCEDURE proc_ResourceCultureString_Update
GO
CREATE PROCEDURE proc_ResourceCultureString_Update
    @ResourceID INT,
    @CultureID  INT,
    @StringText NVARCHAR(MAX)
AS
SET NOCOUNT ON
UPDATE ResourceCultureString SET StringText = @StringText WHERE ResourceID = @ResourceID AND CultureID = @CultureID
IF @@ROWCOUNT = 0
    INSERT INTO ResourceCultureString (ResourceID, CultureID, StringText) VALUES (@ResourceID, @CultureID, @StringText)
GO

IF OBJECT_ID('proc_ResourceCultureEvent_Update', 'P') IS NOT NULL DROP PROCEDURE proc_ResourceCultureEvent_Update
GO
CREATE PROCEDURE proc_ResourceCultureEvent_Update
    @ResourceID     INT,
    @CultureID      INT,
    @EventNumber    INT,
    @EventMessage   NVARCHAR(MAX),
    @EventHelpLink  NVARCHAR(512),
    @EventEntryType INT,
    @EventLevel     TINYINT
AS
SET NOCOUNT ON
UPDATE ResourceCultureEvent
SET EventNumber = @EventNumber, EventMessage = @EventMessage, EventHelpLink = @EventHelpLink,
    EventEntryType = @EventEntryType, EventLevel = @EventLevel
WHERE ResourceID = @ResourceID AND CultureID = @CultureID
IF @@ROWCOUNT = 0
    INSERT INTO ResourceCultureEvent (ResourceID, CultureID, EventNumber, EventMessage, EventHelpLink, EventEntryType, EventLevel)
    VALUES (@ResourceID, @CultureID, @EventNumber, @EventMessage, @EventHelpLink, @EventEntryType, @EventLevel)
GO

-- Translating (CSV import, editing) -------------------------------------------------------------------

IF OBJECT_ID('proc_ResourceCultureConcept_SET', 'P') IS NOT NULL DROP PROCEDURE proc_ResourceCultureConcept_SET
GO
CREATE PROCEDURE proc_ResourceCultureConcept_SET
    @CultureID                 INT,
    @ResourceID                INT,
    @ShortNameNeutral          NVARCHAR(256),
    @ShortNameTranslated       NVARCHAR(256),
    @ShortNamePluralNeutral    NVARCHAR(256),
    @ShortNamePluralTranslated NVARCHAR(256),
    @FullNameNeutral           NVARCHAR(512),
    @FullNameTranslated        NVARCHAR(512),
    @FullNamePluralNeutral     NVARCHAR(512),
    @FullNamePluralTranslated  NVARCHAR(512),
    @ExplanationNeutral        NVARCHAR(MAX),
    @ExplanationTranslated     NVARCHAR(MAX)
AS
SET NOCOUNT ON
IF NOT EXISTS (SELECT 1 FROM ResourceCultureConcept
               WHERE ResourceID = @ResourceID AND CultureID = 1046
                 AND ShortName = @ShortNameNeutral AND ShortNamePlural = @ShortNamePluralNeutral
                 AND FullName = @FullNameNeutral AND FullNamePlural = @FullNamePluralNeutral
                 AND Explanation = @ExplanationNeutral)
BEGIN
    SELECT CAST(0 AS BIT)
    RETURN
END
EXEC proc_ResourceCultureConcept_Update @ResourceID, @CultureID, @ShortNameTranslated, @ShortNamePluralTranslated,
    @FullNameTranslated, @FullNamePluralTranslated, @ExplanationTranslated
SELECT CAST(1 AS BIT)
GO

IF OBJECT_ID('proc_ResourceCultureString_SET', 'P') IS NOT NULL DROP PROCEDURE proc_ResourceCultureString_SET
GO
CREATE PROCEDURE proc_ResourceCultureString_SET
    @CultureID            INT,
    @ResourceID           INT,
    @StringTextNeutral    NVARCHAR(MAX),
    @StringTextTranslated NVARCHAR(MAX)
AS
SET NOCOUNT ON
IF NOT EXISTS (SELECT 1 FROM ResourceCultureString
               WHERE ResourceID = @ResourceID AND CultureID = 1046 AND StringText = @StringTextNeutral)
BEGIN
    SELECT CAST(0 AS BIT)
    RETURN
END
EXEC proc_ResourceCultureString_Update @ResourceID, @CultureID, @StringTextTranslated
SELECT CAST(1 AS BIT)
GO

IF OBJECT_ID('proc_ResourceCultureEvent_SET', 'P') IS NOT NULL DROP PROCEDURE proc_ResourceCultureEvent_SET
GO
-- Without @EventNumber (and the values sent with it) the event keeps its own number, link, entry
-- type and level, or takes the neutral culture's when it is new in @CultureID.
CREATE PROCEDURE proc_ResourceCultureEvent_SET
    @CultureID              INT,
    @ResourceID             INT,
    @EventMessageNeutral    NVARCHAR(MAX),
    @EventMessageTranslated NVARCHAR(MAX),
    @EventEntryType         INT = NULL,
    @EventLevel             TINYINT = NULL,
    @EventNumber            INT = NULL,
    @EventHelpLink          NVARCHAR(512) = NULL
AS
SET NOCOUNT ON
IF NOT EXISTS (SELECT 1 FROM ResourceCultureEvent
               WHERE ResourceID = @ResourceID AND CultureID = 1046 AND EventMessage = @EventMessageNeutral)
BEGIN
    SELECT CAST(0 AS BIT)
    RETURN
END
UPDATE ResourceCultureEvent
SET EventMessage = @EventMessageTranslated,
    EventNumber = ISNULL(@EventNumber, EventNumber), EventHelpLink = ISNULL(@EventHelpLink, EventHelpLink),
    EventEntryType = ISNULL(@EventEntryType, EventEntryType), EventLevel = ISNULL(@EventLevel, EventLevel)
WHERE ResourceID = @ResourceID AND CultureID = @CultureID
IF @@ROWCOUNT = 0
    INSERT INTO ResourceCultureEvent (ResourceID, CultureID, EventNumber, EventMessage, EventHelpLink, EventEntryType, EventLevel)
    SELECT @ResourceID, @CultureID, ISNULL(@EventNumber, EventNumber), @EventMessageTranslated,
           ISNULL(@EventHelpLink, EventHelpLink), ISNULL(@EventEntryType, EventEntryType), ISNULL(@EventLevel, EventLevel)
    FROM ResourceCultureEvent
    WHERE ResourceID = @ResourceID AND CultureID = 1046
SELECT CAST(1 AS BIT)
GO

IF OBJECT_ID('proc_Resources_RetrieveOthersCultures', 'P') IS NOT NULL DROP PROCEDURE proc_Resources_RetrieveOthersCultures
GO
-- The texts of one resource in every culture but the neutral one.
CREATE PROCEDURE proc_Resources_RetrieveOthersCultures
    @CultureNeutral INT,
    @ResourceID     INT,
    @ResourceType   INT
AS
SET NOCOUNT ON
IF @ResourceType = 1
    SELECT c.CultureID, cu.CultureInfo, cu.Description,
           c.ShortName, c.ShortNamePlural, c.FullName, c.FullNamePlural, c.Explanation
    FROM ResourceCultureConcept c LEFT JOIN Cultures cu ON cu.CultureID = c.CultureID
    WHERE c.ResourceID = @ResourceID AND c.CultureID <> @CultureNeutral
ELSE IF @ResourceType = 2
    SELECT s.CultureID, cu.CultureInfo, cu.Description, s.StringText
    FROM ResourceCultureString s LEFT JOIN Cultures cu ON cu.CultureID = s.CultureID
    WHERE s.ResourceID = @ResourceID AND s.CultureID <> @CultureNeutral
ELSE
    SELECT e.CultureID, cu.CultureInfo, cu.Description,
           e.EventNumber, e.EventMessage, e.EventHelpLink, e.EventEntryType, e.EventLevel
    FROM ResourceCultureEvent e LEFT JOIN Cultures cu ON cu.CultureID = e.CultureID
    WHERE e.ResourceID = @ResourceID AND e.CultureID <> @CultureNeutral
GO

-- Export (CSV) and resource files ---------------------------------------------------------------------

IF OBJECT_ID('proc_Export_ResourcesCulture', 'P') IS NOT NULL DROP PROCEDURE proc_Export_ResourcesCulture
GO
-- Columns in the CSV order: ResourceID, ResourceKey, then each text neutral / translated.
-- @ResourceStatus: -1 all, 0 translated in @CultureID, 1 not yet translated.
CREATE PROCEDURE proc_Export_ResourcesCulture
    @CultureID      INT,
    @ResourceType   INT,
    @ResourceStatus INT,
    @NamespaceName  NVARCHAR(256)
AS
SET NOCOUNT ON
IF @ResourceType = 1
    SELECT r.ResourceID, r.ResourceKey,
           ISNULL(nc.ShortName, '') AS ShortNameNeutral, ISNULL(tc.ShortName, '') AS ShortNameTranslated,
           ISNULL(nc.ShortNamePlural, '') AS ShortNamePluralNeutral, ISNULL(tc.ShortNamePlural, '') AS ShortNamePluralTranslated,
           ISNULL(nc.FullName, '') AS FullNameNeutral, ISNULL(tc.FullName, '') AS FullNameTranslated,
           ISNULL(nc.FullNamePlural, '') AS FullNamePluralNeutral, ISNULL(tc.FullNamePlural, '') AS FullNamePluralTranslated,
           ISNULL(nc.Explanation, '') AS ExplanationNeutral, ISNULL(tc.Explanation, '') AS ExplanationTranslated
    FROM Resources r
    INNER JOIN Namespaces n ON n.NamespaceID = r.NamespaceID
    LEFT JOIN ResourceCultureConcept nc ON nc.ResourceID = r.ResourceID AND nc.CultureID = 1046
    LEFT JOIN ResourceCultureConcept tc ON tc.ResourceID = r.ResourceID AND tc.CultureID = @CultureID
    WHERE r.ResourceType = 1 AND n.NamespaceName LIKE @NamespaceName + '%'
      AND (@ResourceStatus = -1 OR (@ResourceStatus = 0 AND tc.ResourceID IS NOT NULL)
           OR (@ResourceStatus = 1 AND tc.ResourceID IS NULL))
    ORDER BY r.ResourceID
ELSE IF @ResourceType = 2
    SELECT r.ResourceID, r.ResourceKey,
           ISNULL(ns.StringText, '') AS StringTextNeutral, ISNULL(ts.StringText, '') AS StringTextTranslated
    FROM Resources r
    INNER JOIN Namespaces n ON n.NamespaceID = r.NamespaceID
    LEFT JOIN ResourceCultureString ns ON ns.ResourceID = r.ResourceID AND ns.CultureID = 1046
    LEFT JOIN ResourceCultureString ts ON ts.ResourceID = r.ResourceID AND ts.CultureID = @CultureID
    WHERE r.ResourceType = 2 AND n.NamespaceName LIKE @NamespaceName + '%'
      AND (@ResourceStatus = -1 OR (@ResourceStatus = 0 AND ts.ResourceID IS NOT NULL)
           OR (@ResourceStatus = 1 AND ts.ResourceID IS NULL))
    ORDER BY r.ResourceID
ELSE
    SELECT r.ResourceID, r.ResourceKey,
           ISNULL(ne.EventMessage, '') AS EventMessageNeutral, ISNULL(te.EventMessage, '') AS EventMessageTranslated
    FROM Resources r
    INNER JOIN Namespaces n ON n.NamespaceID = r.NamespaceID
    LEFT JOIN ResourceCultureEvent ne ON ne.ResourceID = r.ResourceID AND ne.CultureID = 1046
    LEFT JOIN ResourceCultureEvent te ON te.ResourceID = r.ResourceID AND te.CultureID = @CultureID
    WHERE r.ResourceType = 3 AND n.NamespaceName LIKE @NamespaceName + '%'
      AND (@ResourceStatus = -1 OR (@ResourceStatus = 0 AND te.ResourceID IS NOT NULL)
           OR (@ResourceStatus = 1 AND te.ResourceID IS NULL))
    ORDER BY r.ResourceID
GO

IF OBJECT_ID('proc_Resources_RetrieveToBinary', 'P') IS NOT NULL DROP PROCEDURE proc_Resources_RetrieveToBinary
GO
-- @ResourceIDList: "3,7,12," (trailing comma). @CultureInfo: a registered culture name ("en-US");
-- without it, the neutral texts. One row per resource, the columns of its type filled.
CREATE PROCEDURE proc_Resources_RetrieveToBinary
    @ResourceIDList NVARCHAR(MAX),
    @CultureInfo    NVARCHAR(20) = NULL
AS
SET NOCOUNT ON
DECLARE @CultureID INT
SET @CultureID = 1046
IF @CultureInfo IS NOT NULL
    SET @CultureID = (SELECT CultureID FROM Cultures WHERE CultureInfo = @CultureInfo)
SELECT r.ResourceID, r.ResourceKey, r.ResourceType,
       c.ShortName, c.ShortNamePlural, c.FullName, c.FullNamePlural, c.Explanation,
       s.StringText,
       e.EventNumber, e.EventMessage, e.EventHelpLink, e.EventEntryType, e.EventLevel
FROM Resources r
LEFT JOIN ResourceCultureConcept c ON c.ResourceID = r.ResourceID AND c.CultureID = @CultureID
LEFT JOIN ResourceCultureString s ON s.ResourceID = r.ResourceID AND s.CultureID = @CultureID
LEFT JOIN ResourceCultureEvent e ON e.ResourceID = r.ResourceID AND e.CultureID = @CultureID
WHERE ',' + @ResourceIDList LIKE '%,' + CAST(r.ResourceID AS NVARCHAR(12)) + ',%'
ORDER BY r.ResourceID
GO

-- Paging (DataBaseHelper.ExecuteView) -----------------------------------------------------------------

IF OBJECT_ID('proc_Paging_RetrieveRows', 'P') IS NOT NULL DROP PROCEDURE proc_Paging_RetrieveRows
GO
-- Rows of page @ActualPage (from 1) of @PageSize rows, in @Sort order: the first rows whose
-- @PrimaryKey is not among the rows of the pages before.
CREATE PROCEDURE proc_Paging_RetrieveRows
    @Table       NVARCHAR(512),
    @PrimaryKey  NVARCHAR(256),
    @WhereClause NVARCHAR(MAX),
    @Sort        NVARCHAR(512),
    @ActualPage  INT,
    @PageSize    INT
AS
SET NOCOUNT ON
DECLARE @Where NVARCHAR(MAX), @Skip INT, @Sql NVARCHAR(MAX)
SET @Where = CASE WHEN LEN(ISNULL(@WhereClause, '')) > 0 THEN N' WHERE (' + @WhereClause + N')' ELSE N'' END
SET @Skip = (@ActualPage - 1) * @PageSize
SET @Sql = N'SELECT TOP (@PageSize) * FROM ' + @Table + @Where
         + CASE WHEN @Where = N'' THEN N' WHERE ' ELSE N' AND ' END
         + @PrimaryKey + N' NOT IN (SELECT TOP (@Skip) ' + @PrimaryKey + N' FROM ' + @Table + @Where
         + N' ORDER BY ' + @Sort + N') ORDER BY ' + @Sort
EXEC sp_executesql @Sql, N'@PageSize INT, @Skip INT', @PageSize, @Skip
GO

IF OBJECT_ID('proc_Paging_RowsCount', 'P') IS NOT NULL DROP PROCEDURE proc_Paging_RowsCount
GO
-- The number of rows (an INT) of @Table matching @WhereClause.
CREATE PROCEDURE proc_Paging_RowsCount
    @Table       NVARCHAR(512),
    @WhereClause NVARCHAR(MAX)
AS
SET NOCOUNT ON
DECLARE @Sql NVARCHAR(MAX)
SET @Sql = N'SELECT COUNT(*) FROM ' + @Table
         + CASE WHEN LEN(ISNULL(@WhereClause, '')) > 0 THEN N' WHERE (' + @WhereClause + N')' ELSE N'' END
EXEC sp_executesql @Sql
GO
