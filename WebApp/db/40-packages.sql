-- Tables of packages and their elements (Norlelia.Core.Packages): packages of a workspace, their dependencies and
-- hierarchy, schemas with content and properties, reference assemblies, SQL scripts, package data, resource
-- checksums, source control repositories and the compiled modules of a workspace.
-- The entity base columns (Id, CreatedOn, CreatedById, ModifiedOn, ModifiedById) are on every table.

CREATE TABLE IF NOT EXISTS "SysPackage" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"UId" uuid NOT NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Maintainer" varchar(250) NOT NULL DEFAULT '',
	"Version" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"InstallType" integer NOT NULL DEFAULT 0,
	"SysWorkspaceId" uuid NOT NULL,
	"SysRepositoryId" uuid NULL,
	"RepositoryRevisionNumber" integer NOT NULL DEFAULT 0,
	"Position" integer NOT NULL DEFAULT 0,
	"IsChanged" boolean NOT NULL DEFAULT false,
	"IsLocked" boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS "SysPackageDependency" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysPackageId" uuid NOT NULL,
	"DependOnPackageId" uuid NOT NULL
);

-- Every package with each package it depends on directly or through others ("Level" 1 is direct).
CREATE TABLE IF NOT EXISTS "SysPackageHierarchy" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysWorkspaceId" uuid NOT NULL,
	"SysPackageId" uuid NOT NULL,
	"ParentPackageId" uuid NOT NULL,
	"Level" integer NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS "SysSchema" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"UId" uuid NOT NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Caption" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"ManagerName" varchar(250) NOT NULL DEFAULT '',
	"SysPackageId" uuid NOT NULL,
	"ParentId" uuid NULL,
	"ExtendParent" boolean NOT NULL DEFAULT false,
	"IncludeDependenciesSource" boolean NOT NULL DEFAULT false,
	"MetaData" bytea NULL,
	"Checksum" varchar(250) NOT NULL DEFAULT '',
	"IsChanged" boolean NOT NULL DEFAULT false,
	"IsLocked" boolean NOT NULL DEFAULT false,
	"ClientContentModifiedOn" timestamp NULL
);

CREATE TABLE IF NOT EXISTS "SysSchemaContent" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysSchemaId" uuid NOT NULL,
	"ContentType" integer NOT NULL DEFAULT 0,
	"Content" bytea NULL
);

CREATE TABLE IF NOT EXISTS "SysSchemaProperty" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysSchemaId" uuid NOT NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Value" text NULL
);

CREATE TABLE IF NOT EXISTS "SysPackageReferenceAssembly" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"UId" uuid NOT NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"SysPackageId" uuid NOT NULL,
	"Data" bytea NULL,
	"IsLocked" boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS "SysPackageSqlScript" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"UId" uuid NOT NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"SysPackageId" uuid NOT NULL,
	"InstallType" integer NOT NULL DEFAULT 0,
	"DBEngineType" integer NOT NULL DEFAULT 0,
	"Body" bytea NULL,
	"NeedInstall" boolean NOT NULL DEFAULT false,
	"LastError" text NULL,
	"IsChanged" boolean NOT NULL DEFAULT false,
	"IsLocked" boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS "SysSqlScriptDependency" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysSqlScriptId" uuid NOT NULL,
	"DependOnSqlScriptId" uuid NOT NULL
);

CREATE TABLE IF NOT EXISTS "SysPackageSchemaData" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"UId" uuid NOT NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"SysPackageId" uuid NOT NULL,
	"SysSchemaId" uuid NULL,
	"InstallType" integer NOT NULL DEFAULT 0,
	"Data" bytea NULL,
	"FilterData" bytea NULL,
	"NeedInstall" boolean NOT NULL DEFAULT false,
	"LastError" text NULL,
	"IsChanged" boolean NOT NULL DEFAULT false,
	"IsLocked" boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS "SysPackageSchemaDataColumn" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysPackageSchemaDataId" uuid NOT NULL,
	"PackageSchemaColumnUId" uuid NOT NULL,
	"ColumnName" varchar(250) NOT NULL DEFAULT '',
	"DataValueTypeUId" uuid NULL,
	"IsKey" boolean NOT NULL DEFAULT false,
	"IsForceUpdate" boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS "SysPackageDataLcz" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysPackageSchemaDataId" uuid NOT NULL,
	"SysCultureId" uuid NOT NULL,
	"Data" bytea NULL
);

CREATE TABLE IF NOT EXISTS "SysPackageResourceChecksum" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysPackageId" uuid NOT NULL,
	"SysSchemaId" uuid NOT NULL,
	"SysCultureId" uuid NOT NULL,
	"Checksum" varchar(250) NOT NULL DEFAULT '',
	"IsChanged" boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS "SysRepository" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Address" varchar(500) NOT NULL DEFAULT '',
	"IsActive" boolean NOT NULL DEFAULT true
);

CREATE TABLE IF NOT EXISTS "SysRepositoryAuthData" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysRepositoryId" uuid NOT NULL,
	"SysAdminUnitId" uuid NOT NULL,
	"Login" varchar(250) NOT NULL DEFAULT '',
	"Password" varchar(250) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS "SysWorkspaceModule" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysWorkspaceId" uuid NOT NULL,
	"Hash" varchar(250) NOT NULL DEFAULT '',
	"Data" bytea NULL
);

-- Rebuilds the package hierarchy of a workspace from the package dependencies (called by PackageHierarchyManager).
CREATE OR REPLACE FUNCTION "tsp_ActualizePackageHierarchy"("SysWorkspaceId" uuid) RETURNS void AS $$
BEGIN
	DELETE FROM "SysPackageHierarchy" h WHERE h."SysWorkspaceId" = $1;
	INSERT INTO "SysPackageHierarchy" ("Id", "SysWorkspaceId", "SysPackageId", "ParentPackageId", "Level")
	WITH RECURSIVE hierarchy ("SysPackageId", "ParentPackageId", "Level", "Path") AS (
		SELECT d."SysPackageId", d."DependOnPackageId", 1, ARRAY[d."SysPackageId", d."DependOnPackageId"]
		FROM "SysPackageDependency" d
		INNER JOIN "SysPackage" p ON p."Id" = d."SysPackageId"
		WHERE p."SysWorkspaceId" = $1
		UNION ALL
		SELECT h."SysPackageId", d."DependOnPackageId", h."Level" + 1, h."Path" || d."DependOnPackageId"
		FROM hierarchy h
		INNER JOIN "SysPackageDependency" d ON d."SysPackageId" = h."ParentPackageId"
		WHERE NOT d."DependOnPackageId" = ANY(h."Path")
	)
	SELECT md5(random()::text || clock_timestamp()::text)::uuid, $1, "SysPackageId", "ParentPackageId", MIN("Level")
	FROM hierarchy
	GROUP BY "SysPackageId", "ParentPackageId";
END;
$$ LANGUAGE plpgsql;
