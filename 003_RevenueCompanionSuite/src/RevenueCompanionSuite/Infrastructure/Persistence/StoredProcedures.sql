-- PostgreSQL stands in for SQL Server on machines that have none: this script creates, as
-- functions returning the rows the code reads, the stored procedures the program calls.
-- It runs at start, after each context's tables are created.
SELECT 1;

-- Payer modification (PayerModRespository): ActionType 1 lists the payer requests still under
-- process (StatusId neither 4, approved, nor 5, rejected), ActionType 2 gives one of them by
-- PayerId, ActionType 3 the approval details of a request. The role, rank and module the code
-- sends do not narrow the list here. PayerId, UserId and RoleName come out in lower case because
-- parameters already carry those names; Dapper matches column names in any case.
create or replace function Sp_PayerModification("ActionType" int, "RoleName" text default null,
    "UserId" text default null, "UserRankId" int default null, "ModuleId" int default null,
    "PayerId" text default null)
returns table(payerid text, "PayerUTIN" text, "ExistingDetails" text, "ModifiedDetails" text,
    "ModifiedField" text, "Reason" text, "CreatedBy" text, "CreatedOn" timestamp, "UpdatedOn" timestamp,
    "NoOfCheckersRequired" int, "NoOfAuthorizersRequired" int, "StatusId" int, "PayerApprovalId" text,
    "Comment" text, rolename text, userid text, "ApprovalRankingId" int, "ActedUponOn" timestamp)
language sql as $$
    select p."PayerId", p."PayerUtin", p."ExistingDetails", p."ModifiedDetails", p."ModifiedField",
        p."Reason", p."CreatedBy", p."CreatedOn", p."ModifiedOn", p."NoOfCheckersRequired",
        p."NoOfAuthorizersRequired", p."StatusId", null, null, null, null, null, null
    from "Payer" p
    where Sp_PayerModification."ActionType" in (1, 2) and p."StatusId" not in (4, 5)
        and (Sp_PayerModification."ActionType" = 1 or p."PayerId" = Sp_PayerModification."PayerId")
    union all
    select d."PayerId", null, null, null, null, null, d."CreatedBy", d."CreatedOn", null, null, null, null,
        d."PayerApprovalId"::text, d."Comment", d."RoleName", d."UserId", d."ApprovalRankingId", d."ActedUponOn"
    from "PayerApprovalDetail" d
    where Sp_PayerModification."ActionType" = 3 and d."PayerId" = Sp_PayerModification."PayerId"
$$;
