-- Tables of the process engine (Norlelia.Core.Process): the intermediate events a running process waits at.
-- A process waiting for a signal has a row here; throwing the signal completes the element of that row.

CREATE TABLE IF NOT EXISTS "SysProcessIntermediateEvent" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysProcessElementId" uuid NOT NULL,
	"Message" varchar(250) NOT NULL DEFAULT ''
);

-- Roles of the users that their admin units give (DBEngine.GetAdminUnitListWithoutUserTypesQuery reads it
-- when a system setting is read for the user, e.g. the process engine's MaxLoopCount).
CREATE TABLE IF NOT EXISTS "SysUserInRole" (
	"Id" uuid PRIMARY KEY,
	"SysUserId" uuid NOT NULL,
	"SysRoleId" uuid NOT NULL
);

-- The process engine's persistent store (PersistentStore over SysPrcPersistentStore): the state of the flow engine
-- (flow schemas, running processes, their parameters), kept as versions by Key and GroupKey. Every add inserts a row
-- into the table that StorageName names (PersistentStoreDBProvider.Add), the newest CreatedOn is read.
CREATE TABLE IF NOT EXISTS "SysPrcPersistentStore" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"Key" varchar(250) NOT NULL DEFAULT '',
	"GroupKey" varchar(250) NULL,
	"Value" bytea NULL
);

CREATE OR REPLACE FUNCTION "tsp_AddPersistentStoreItem"("Key" text, "Value" bytea, "StorageName" text,
		"GroupKey" text DEFAULT NULL) RETURNS void AS $$
BEGIN
	EXECUTE format('INSERT INTO %I ("Key", "Value", "GroupKey", "CreatedOn") VALUES ($1, $2, $3, clock_timestamp())', $3)
		USING $1, $2, $4;
END;
$$ LANGUAGE plpgsql;
