-- What a process run keeps (Norlelia.Core.Process): the process engine's persistent store (the flow schemas and the
-- parameters of running processes, PersistentStoreDBProvider), written through tsp_AddPersistentStoreItem.

CREATE TABLE IF NOT EXISTS "SysPrcPersistentStore" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NOT NULL DEFAULT now(),
	"Key" varchar(250) NOT NULL,
	"GroupKey" varchar(250) NULL,
	"Value" bytea NULL
);

CREATE OR REPLACE FUNCTION "tsp_AddPersistentStoreItem"("Key" text, "Value" bytea, "StorageName" text,
		"GroupKey" text DEFAULT NULL) RETURNS void AS $$
BEGIN
	EXECUTE format('INSERT INTO %I ("Key", "Value", "GroupKey") VALUES ($1, $2, $3)', "StorageName")
		USING "Key", "Value", "GroupKey";
END;
$$ LANGUAGE plpgsql;
