-- Tables of the Nui services (006): images that ImageAPIHandler saves through Norlelia.Core.ImageAPI.ImageAPI.
CREATE TABLE IF NOT EXISTS "SysImage" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL DEFAULT now(), "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL DEFAULT now(),
	"ModifiedById" uuid NULL,
	"Name" varchar(500) NULL,
	"MimeType" varchar(250) NULL,
	"Data" bytea NULL
);

-- User properties of schema manager items (Norlelia.Core.SysUserPropertyHelper, ManagerService).
CREATE TABLE IF NOT EXISTS "SysSchemaUserProperty" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL DEFAULT now(), "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL DEFAULT now(),
	"ModifiedById" uuid NULL,
	"SysSchemaId" uuid NOT NULL REFERENCES "SysSchema" ("Id") ON DELETE CASCADE,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Value" text NULL
);

-- Administrative operations and who may run them (DBSecurityEngine.GetCanExecuteOperation); the case designer
-- (DcmSchemaManagerService) saves case schemas only with "CanManageDcm", given here to the Supervisor administrator.
CREATE TABLE IF NOT EXISTS "SysAdminOperation" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL DEFAULT now(), "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL DEFAULT now(),
	"ModifiedById" uuid NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Code" varchar(250) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS "SysAdminOperationGrantee" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL DEFAULT now(), "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL DEFAULT now(),
	"ModifiedById" uuid NULL,
	"SysAdminOperationId" uuid NOT NULL REFERENCES "SysAdminOperation" ("Id") ON DELETE CASCADE,
	"SysAdminUnitId" uuid NOT NULL,
	"CanExecute" boolean NOT NULL DEFAULT false,
	"Position" integer NOT NULL DEFAULT 0
);

INSERT INTO "SysAdminOperation" ("Id", "Name", "Code") VALUES
	('6b1f0c2e-3d4a-4c5b-9e7f-8a9b0c1d2e01', 'Manage case schemas', 'CanManageDcm')
	ON CONFLICT ("Id") DO NOTHING;

INSERT INTO "SysAdminOperationGrantee" ("Id", "SysAdminOperationId", "SysAdminUnitId", "CanExecute", "Position") VALUES
	('6b1f0c2e-3d4a-4c5b-9e7f-8a9b0c1d2e02', '6b1f0c2e-3d4a-4c5b-9e7f-8a9b0c1d2e01', '7f3b869f-34f3-4f20-ab4d-7480a5fdf647',
		true, 0)
	ON CONFLICT ("Id") DO NOTHING;

-- Entity schemas open to portal (SSP) users (DBSecurityEngine.GetIsAvailableOnSsp, DataService's SSP queries).
CREATE TABLE IF NOT EXISTS "SysSSPEntitySchemaAccessList" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL DEFAULT now(), "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL DEFAULT now(),
	"ModifiedById" uuid NULL,
	"EntitySchemaUId" uuid NOT NULL
);

-- DataService's select reads every schema with "CanManageSolution" (else it checks the restricted schema names):
-- given here to the Supervisor administrator.
INSERT INTO "SysAdminOperation" ("Id", "Name", "Code") VALUES
	('6b1f0c2e-3d4a-4c5b-9e7f-8a9b0c1d2e03', 'Manage solution', 'CanManageSolution')
	ON CONFLICT ("Id") DO NOTHING;

INSERT INTO "SysAdminOperationGrantee" ("Id", "SysAdminOperationId", "SysAdminUnitId", "CanExecute", "Position") VALUES
	('6b1f0c2e-3d4a-4c5b-9e7f-8a9b0c1d2e04', '6b1f0c2e-3d4a-4c5b-9e7f-8a9b0c1d2e03', '7f3b869f-34f3-4f20-ab4d-7480a5fdf647',
		true, 0)
	ON CONFLICT ("Id") DO NOTHING;
