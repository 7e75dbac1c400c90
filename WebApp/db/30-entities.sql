-- Tables of the entity jobs: Account and Contact with the columns their schema classes name
-- (SysBaseEntity: Id and the audit columns; SysBaseLookup: Name, Description; Contact: Account).
-- 20-core-start.sql may have created them already; the columns it left out are added here.

CREATE TABLE IF NOT EXISTS "Account" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT ''
);
ALTER TABLE "Account" ADD COLUMN IF NOT EXISTS "Description" text NULL;

CREATE TABLE IF NOT EXISTS "Contact" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"AccountId" uuid NULL
);
ALTER TABLE "Contact" ADD COLUMN IF NOT EXISTS "Description" text NULL;

-- Read when a system setting is loaded: the folders of settings (SysSettings.SysFolder) and the schemas a
-- lookup setting may reference.
CREATE TABLE IF NOT EXISTS "SysSettingsFolder" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Description" text NULL,
	"ParentId" uuid NULL
);

CREATE TABLE IF NOT EXISTS "SysSettingsReferenceSchema" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysSettingsId" uuid NOT NULL,
	"ReferenceSchemaUId" uuid NOT NULL
);
