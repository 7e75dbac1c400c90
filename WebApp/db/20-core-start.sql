-- Tables and seed rows of the start path: the system user connection, its login, system settings and licences.
-- Each table has the columns the code reads; the entity base columns (Id, CreatedOn, CreatedById, ModifiedOn,
-- ModifiedById) are on every table. No licence rows are seeded: a user login is refused until a licence is loaded.

CREATE TABLE IF NOT EXISTS "SysCulture" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"Active" boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS "SysLanguage" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"Code" varchar(50) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS "TimeZone" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"Code" varchar(50) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS "Account" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS "Contact" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"AccountId" uuid NULL,
	"PhotoId" uuid NULL
);

CREATE TABLE IF NOT EXISTS "SysAdminUnit" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"ParentRoleId" uuid NULL,
	"ContactId" uuid NULL,
	"IsDirectoryEntry" boolean NOT NULL DEFAULT false,
	"UserPassword" varchar(500) NULL,
	"Active" boolean NOT NULL DEFAULT true,
	"LoggedIn" boolean NOT NULL DEFAULT false,
	"SysAdminUnitTypeValue" integer NOT NULL DEFAULT 0,
	"TimeZoneId" varchar(250) NULL,
	"SysCultureId" uuid NULL,
	"DateTimeFormatId" uuid NULL,
	"SourceControlLogin" varchar(250) NULL,
	"SourceControlPassword" varchar(500) NULL,
	"PasswordExpireDate" timestamp NULL,
	"ConnectionType" integer NOT NULL DEFAULT 0,
	"ForceChangePassword" boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS "SysAdminUnitInRole" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysAdminUnitId" uuid NOT NULL,
	"SysAdminUnitRoleId" uuid NOT NULL
);

CREATE TABLE IF NOT EXISTS "SysUserSession" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL DEFAULT now(), "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL DEFAULT now(),
	"ModifiedById" uuid NULL,
	"SysUserId" uuid NOT NULL,
	"SessionId" varchar(250) NULL,
	"SessionStartDate" timestamp NULL,
	"SessionEndDate" timestamp NULL,
	"SessionEndMethod" integer NULL,
	"ClientIP" varchar(250) NULL,
	"Agent" text NULL
);

CREATE TABLE IF NOT EXISTS "SysSettings" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"Code" varchar(250) NOT NULL,
	"ValueTypeName" varchar(250) NOT NULL,
	"IsCacheable" boolean NOT NULL DEFAULT false,
	"IsSSPAvailable" boolean NOT NULL DEFAULT false,
	"IsPersonal" boolean NOT NULL DEFAULT false,
	"ReferenceSchemaUId" uuid NULL,
	"SysFolderId" uuid NULL
);

CREATE TABLE IF NOT EXISTS "SysSettingsValue" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysSettingsId" uuid NOT NULL,
	"SysAdminUnitId" uuid NULL,
	"IsDef" boolean NOT NULL DEFAULT false,
	"Position" integer NOT NULL DEFAULT 0,
	"TextValue" text NULL,
	"IntegerValue" integer NULL,
	"FloatValue" numeric(18, 8) NULL,
	"BooleanValue" boolean NULL,
	"DateTimeValue" timestamp NULL,
	"GuidValue" uuid NULL,
	"BinaryValue" bytea NULL
);

CREATE TABLE IF NOT EXISTS "SysWorkspace" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"Number" integer NOT NULL DEFAULT 0,
	"Version" integer NOT NULL DEFAULT 0,
	"RepositoryRevisionNumber" integer NOT NULL DEFAULT 0,
	"AssemblyData" bytea NULL
);

-- Licences: a licence package (its operations packed), the licences loaded for it, and the users who hold it.
CREATE TABLE IF NOT EXISTS "SysLicPackage" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"Key" text NULL,
	"PublicKey" text NULL,
	"Operations" bytea NULL
);

CREATE TABLE IF NOT EXISTS "SysLic" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"SysLicPackageId" uuid NOT NULL,
	"Count" integer NOT NULL DEFAULT 0,
	"StartDate" timestamp NULL,
	"DueDate" timestamp NULL,
	"Key" text NULL,
	"LicType" integer NULL,
	"SSPSchemaCount" integer NOT NULL DEFAULT 0,
	"SSPAdministratedSchemaCount" integer NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS "SysLicUser" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysLicPackageId" uuid NOT NULL,
	"SysUserId" uuid NOT NULL,
	"Active" boolean NOT NULL DEFAULT true
);

-- Seed: one culture, the root organisation, the Supervisor user (password "Supervisor", BCrypt hash), the default
-- workspace and the settings the start reads.
INSERT INTO "SysCulture" ("Id", "Name", "Active") VALUES
	('a5420246-0a8e-e111-84a3-00155d054c03', 'en-US', true)
	ON CONFLICT ("Id") DO NOTHING;

INSERT INTO "Contact" ("Id", "Name") VALUES
	('410006e1-ca4e-4502-a9ec-e54d922d2c00', 'Supervisor')
	ON CONFLICT ("Id") DO NOTHING;

INSERT INTO "SysAdminUnit" ("Id", "Name", "SysAdminUnitTypeValue", "ConnectionType", "ParentRoleId", "Active") VALUES
	('a29a3ba5-4b0d-de11-9a51-005056c00008', 'All employees', 0, 0, NULL, true)
	ON CONFLICT ("Id") DO NOTHING;

INSERT INTO "SysAdminUnit" ("Id", "Name", "SysAdminUnitTypeValue", "ConnectionType", "ParentRoleId", "ContactId",
		"UserPassword", "Active", "SysCultureId") VALUES
	('7f3b869f-34f3-4f20-ab4d-7480a5fdf647', 'Supervisor', 4, 0, 'a29a3ba5-4b0d-de11-9a51-005056c00008',
		'410006e1-ca4e-4502-a9ec-e54d922d2c00', '$2a$10$lBWEDfah2uha5GG1WF/BBeeRHCrXLzAg7uj9Kj8IAMIdWJBw5xIL6', true,
		'a5420246-0a8e-e111-84a3-00155d054c03')
	ON CONFLICT ("Id") DO NOTHING;

INSERT INTO "SysAdminUnitInRole" ("Id", "SysAdminUnitId", "SysAdminUnitRoleId") VALUES
	('1b3b1ad4-7c60-4b8f-9e0c-7b0f4e2d0a01', '7f3b869f-34f3-4f20-ab4d-7480a5fdf647', '7f3b869f-34f3-4f20-ab4d-7480a5fdf647'),
	('1b3b1ad4-7c60-4b8f-9e0c-7b0f4e2d0a02', '7f3b869f-34f3-4f20-ab4d-7480a5fdf647', 'a29a3ba5-4b0d-de11-9a51-005056c00008'),
	('1b3b1ad4-7c60-4b8f-9e0c-7b0f4e2d0a03', 'a29a3ba5-4b0d-de11-9a51-005056c00008', 'a29a3ba5-4b0d-de11-9a51-005056c00008')
	ON CONFLICT ("Id") DO NOTHING;

INSERT INTO "SysWorkspace" ("Id", "Name", "Number") VALUES
	('a00051f4-cde3-4f3f-b08e-c5ad1a5c735a', 'Default', 0)
	ON CONFLICT ("Id") DO NOTHING;

INSERT INTO "SysSettings" ("Id", "Name", "Code", "ValueTypeName", "IsCacheable") VALUES
	('c1d2e3f4-0001-4000-8000-000000000001', 'Configuration version', 'ConfigurationVersion', 'Text', false),
	('c1d2e3f4-0001-4000-8000-000000000002', 'Primary culture', 'PrimaryCulture', 'Lookup', true),
	('c1d2e3f4-0001-4000-8000-000000000003', 'Maintainer', 'Maintainer', 'Text', true)
	ON CONFLICT ("Id") DO NOTHING;

INSERT INTO "SysSettingsValue" ("Id", "SysSettingsId", "SysAdminUnitId", "IsDef", "Position", "TextValue", "GuidValue")
	VALUES
	('c1d2e3f4-0002-4000-8000-000000000001', 'c1d2e3f4-0001-4000-8000-000000000001',
		'a29a3ba5-4b0d-de11-9a51-005056c00008', true, 2147483647, '1.0.0', NULL),
	('c1d2e3f4-0002-4000-8000-000000000002', 'c1d2e3f4-0001-4000-8000-000000000002',
		'a29a3ba5-4b0d-de11-9a51-005056c00008', true, 2147483647, NULL, 'a5420246-0a8e-e111-84a3-00155d054c03'),
	('c1d2e3f4-0002-4000-8000-000000000003', 'c1d2e3f4-0001-4000-8000-000000000003',
		'a29a3ba5-4b0d-de11-9a51-005056c00008', true, 2147483647, 'Norlelia', NULL)
	ON CONFLICT ("Id") DO NOTHING;

-- Operation rights on entity schemas that DBSecurityEngine reads (the lowest Position of the user's roles decides).
CREATE TABLE IF NOT EXISTS "SysEntitySchemaOperationRight" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysAdminUnitId" uuid NULL,
	"SubjectSchemaUId" uuid NULL,
	"Position" integer NOT NULL DEFAULT 0,
	"CanRead" boolean NOT NULL DEFAULT false,
	"CanAppend" boolean NOT NULL DEFAULT false,
	"CanEdit" boolean NOT NULL DEFAULT false,
	"CanDelete" boolean NOT NULL DEFAULT false
);
