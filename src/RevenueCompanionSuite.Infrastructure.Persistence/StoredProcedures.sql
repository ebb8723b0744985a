-- PostgreSQL stands in for SQL Server on machines that have none: this script creates, as
-- functions returning the rows the code reads, the stored procedures the program calls.
-- It runs at start, after each context's tables are created.

-- Credit notes: Sp_Dashboard and Sp_CreditNote, which CreditNoteRepository calls.
-- The names of the users are in the Identity database, which these functions cannot reach, so
-- they give user ids. Parameters are named with the function's name, as columns share them.

-- The dashboard counts: the users who took part in credit notes by the role they acted in, and
-- the requests a role sees (an Initiator, RoleId 1, only its own) that are not deleted, by
-- outcome; "StatusId" is the status of a declined request.
create or replace function Sp_Dashboard("StatusId" int, "UserId" text, "RoleId" int)
returns table("NoOfUsers" int, "NoOfInititors" int, "NoOfValidators" int, "NoOfAuthorizer" int,
    "NoOfCreditNoteRequest" int, "TotalApprovedCreditNoteRequest" int,
    "TotalDeclinedCreditNoteRequest" int, "TotalPendingCreditNoteRequest" int)
language sql as $$
    with actor as (
        select "CreatedBy" as "UserId", 'initiator' as "Role" from "CreditNote"
        union
        select "UserId", lower("RoleName") from "CreditNoteApprovalDetail"),
    note as (
        select "StatusId", coalesce("IsApproved", false) as "IsApproved" from "CreditNote"
        where not "IsDeleted" and (sp_dashboard."RoleId" <> 1 or "CreatedBy" = sp_dashboard."UserId"))
    select
        (select count(distinct "UserId") from actor)::int,
        (select count(distinct "UserId") from actor where "Role" = 'initiator')::int,
        (select count(distinct "UserId") from actor where "Role" = 'validator')::int,
        (select count(distinct "UserId") from actor where "Role" = 'authorizer')::int,
        (select count(*) from note)::int,
        (select count(*) from note where "IsApproved")::int,
        (select count(*) from note where "StatusId" = sp_dashboard."StatusId")::int,
        (select count(*) from note where not "IsApproved" and "StatusId" <> sp_dashboard."StatusId")::int
$$;

-- ActionType 1: the merchant's requests, deleted or not as "IsDeletedFilter" says, that the role
-- sees (an initiator only its own), with the latest validator's and authorizer's action.
-- ActionType 2: the same for the one request "CreditNoteRequestId". "ModuleId", "MainTable" and
-- "UserRankId" come with both; the credit-note table alone decides what is listed.
create or replace function Sp_CreditNote("ActionType" int, "ModuleId" int, "MerchantCode" text,
    "IsDeletedFilter" boolean, "RoleName" text, "UserId" text, "MainTable" text, "UserRankId" int,
    "CreditNoteRequestId" text default null)
returns table("CreditNoteId" text, "PayerName" text, "PayerAddress" text, "RevenueCode" text,
    "RevenueName" text, "Agency" text, "AgencyCode" text, "Amount" numeric, "PaymentDate" timestamp,
    "PaymentPeriod" text, "BankName" text, "BankCode" text, "BankBranch" text, "BranchCode" text,
    "Purpose" text, "CreditDocumentSource" text, "OriginCreditNoteId" text, "ParentCreditNoteId" text,
    "RejectCounter" int, "StatusId" int, "Status" text, "NoOfCheckersRequired" int,
    "CountOfChecked" int, "NoOfAuthorizersRequired" int, "CountOfAuthorized" int,
    "CreatedOn" timestamp, "InitiatorUserId" text, "InitiatorComment" text, "ValidatorUserId" text,
    "ValidatorComment" text, "DateValidated" timestamp, "AuthorizerUserId" text,
    "AuthorizerComment" text, "DateAuthorized" timestamp)
language sql as $$
    select c."CreditNoteId", c."PayerName", c."PayerAddress", c."RevenueCode", c."RevenueName",
        c."Agency", c."AgencyCode", c."Amount", c."PaymentDate", c."PaymentPeriod", c."BankName",
        c."BankCode", c."BankBranch", c."BranchCode", c."Purpose", c."CreditDocumentSource",
        c."OriginCreditNoteId", c."PreviousCreditNoteId", c."RejectCounter", c."StatusId",
        case c."StatusId" when 1 then 'Pending Validation' when 2 then 'Pending Authorization'
            when 3 then 'Pending Authorization' when 4 then 'Approved' when 5 then 'Rejected' end,
        c."NoOfCheckersRequired", c."CountOfChecked", c."NoOfAuthorizersRequired",
        c."CountOfAuthorized", c."CreatedOn", c."CreatedBy", c."InitiatorComment",
        v."UserId", v."Comment", v."ActedUponOn", a."UserId", a."Comment", a."ActedUponOn"
    from "CreditNote" c
    left join lateral (select d."UserId", d."Comment", d."ActedUponOn" from "CreditNoteApprovalDetail" d
        where d."CreditNoteId" = c."CreditNoteId" and lower(d."RoleName") = 'validator'
        order by d."ApprovalDetailId" desc limit 1) v on true
    left join lateral (select d."UserId", d."Comment", d."ActedUponOn" from "CreditNoteApprovalDetail" d
        where d."CreditNoteId" = c."CreditNoteId" and lower(d."RoleName") = 'authorizer'
        order by d."ApprovalDetailId" desc limit 1) a on true
    where c."MerchantCode" = sp_creditnote."MerchantCode"
        and c."IsDeleted" = sp_creditnote."IsDeletedFilter"
        and (sp_creditnote."RoleName" <> 'initiator' or c."CreatedBy" = sp_creditnote."UserId")
        and (sp_creditnote."ActionType" <> 2 or c."CreditNoteId" = sp_creditnote."CreditNoteRequestId")
$$;

-- ActionType 3, sent with the request id alone: the request's approval steps.
create or replace function Sp_CreditNote("ActionType" int, "CreditNoteRequestId" text)
returns table("ApprovalDetailId" int, "CreditNoteId" text, "Comment" text, "RoleName" text,
    "ApprovalRankingId" int, "UserId" text, "ActedUponOn" timestamp, "CreatedOn" timestamp,
    "CreatedBy" text, "Guid" uuid, "MerchantCode" text, "RevenueCode" text, "RevenueName" text,
    "PaymentPeriod" text, "Amount" numeric, "BankCode" text)
language sql as $$
    select d."ApprovalDetailId", d."CreditNoteId", d."Comment", d."RoleName", d."ApprovalRankingId",
        d."UserId", d."ActedUponOn", d."CreatedOn", d."CreatedBy", d."Guid", d."MerchantCode",
        c."RevenueCode", c."RevenueName", c."PaymentPeriod", c."Amount", c."BankCode"
    from "CreditNoteApprovalDetail" d
    join "CreditNote" c on c."CreditNoteId" = d."CreditNoteId"
    where d."CreditNoteId" = sp_creditnote."CreditNoteRequestId"
$$;

-- TCC modification: Sp_TCCModification, which TCCModRepository calls.

-- ActionType 1: the certificate changes still in their approval that the role acts on (a
-- validator those waiting for their checkers, an authorizer those waiting for their authorizers,
-- any other role both). ActionType 2: the same for the one change "TCCId".
create or replace function Sp_TCCModification("ActionType" int, "RoleName" text, "UserId" text,
    "UserRankId" int, "ModuleId" int, "TCCId" text default null)
returns table("TCCId" text, "TCCNo" text, "ExistingDetails" text, "ModifiedDetails" text,
    "ModifiedField" text, "Reason" text, "CreatedBy" text, "CreatedOn" timestamp,
    "NoOfCheckersRequired" int, "NoOfAuthorizersRequired" int, "StatusId" int)
language sql as $$
    select t."TCCId", t."TCCNo", t."ExistingDetails", t."ModifiedDetails", t."ModifiedField",
        t."Reason", t."CreatedBy", t."CreatedOn", t."NoOfCheckersRequired",
        t."NoOfAuthorizersRequired", t."StatusId"
    from "TCC" t
    where t."StatusId" in (1, 2)
        and (sp_tccmodification."RoleName" <> 'validator' or t."StatusId" = 1)
        and (sp_tccmodification."RoleName" <> 'authorizer' or t."StatusId" = 2)
        and (sp_tccmodification."ActionType" <> 2 or t."TCCId" = sp_tccmodification."TCCId")
    order by t."CreatedOn" desc
$$;

-- ActionType 3, sent with the change's id alone: its approval steps.
create or replace function Sp_TCCModification("ActionType" int, "TCCId" text)
returns table("TCCApprovalId" text, "TCCId" text, "Comment" text, "RoleName" text, "UserId" text,
    "ApprovalRankingId" int, "CreatedBy" text, "CreatedOn" timestamp, "ActedUponOn" timestamp)
language sql as $$
    select d."TCCApprovalId", d."TCCId", d."Comment", d."RoleName", d."UserId",
        d."ApprovalRankingId", d."CreatedBy", d."CreatedOn", d."ActedUponOn"
    from "TCCApprovalDetail" d
    where d."TCCId" = sp_tccmodification."TCCId"
$$;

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

-- Payment modification: Sp_PaymentModification, which PaymentModRepository calls.

-- ActionType 1: the payment changes still in their approval that the role acts on (a validator
-- those waiting for their checkers, an authorizer those waiting for their authorizers, any other
-- role both). ActionType 2: the same for the one change "PaymentId".
create or replace function Sp_PaymentModification("ActionType" int, "RoleName" text, "UserId" text,
    "UserRankId" int, "ModuleId" int, "PaymentId" text default null)
returns table("PaymentId" text, "PaymentRefNo" text, "ExistingDetails" text, "ModifiedDetails" text,
    "ModifiedField" text, "Reason" text, "CreatedBy" text, "CreatedOn" timestamp,
    "NoOfCheckersRequired" int, "NoOfAuthorizersRequired" int, "StatusId" int)
language sql as $$
    select p."PaymentId", p."PaymentRefNo", p."ExistingDetails", p."ModifiedDetails", p."ModifiedField",
        p."Reason", p."CreatedBy", p."CreatedOn", p."NoOfCheckersRequired",
        p."NoOfAuthorizersRequired", p."StatusId"
    from "Payment" p
    where p."StatusId" in (1, 2)
        and (sp_paymentmodification."RoleName" <> 'validator' or p."StatusId" = 1)
        and (sp_paymentmodification."RoleName" <> 'authorizer' or p."StatusId" = 2)
        and (sp_paymentmodification."ActionType" <> 2 or p."PaymentId" = sp_paymentmodification."PaymentId")
    order by p."CreatedOn" desc
$$;

-- ActionType 3, sent with the change's id alone: its approval steps.
create or replace function Sp_PaymentModification("ActionType" int, "PaymentId" text)
returns table("PaymentApprovalId" text, "PaymentId" text, "Comment" text, "RoleName" text, "UserId" text,
    "ApprovalRankingId" int, "CreatedBy" text, "CreatedOn" timestamp, "ActedUponOn" timestamp)
language sql as $$
    select d."PaymentApprovalId", d."PaymentId", d."Comment", d."RoleName", d."UserId",
        d."ApprovalRankingId", d."CreatedBy", d."CreatedOn", d."ActedUponOn"
    from "PaymentApprovalDetail" d
    where d."PaymentId" = sp_paymentmodification."PaymentId"
$$;

-- Payment normalisation: Sp_Normalization, which NormalizationRepository's request list
-- calls, and Sp_AutoReconcileNormalizedPayment, which it runs on the payment normalisation
-- database (ModuleCode:PaymentNormalisationsConnection) before listing the agent payers' requests;
-- the part between the two lines naming that database runs there too.

-- ActionType 1: the merchant's requests that the role sees (an initiator only its own), of
-- "StatusId" when it is given. ActionType 2: the same for the one request
-- "NormalizationRequestId". "ModuleId" and "UserRankId" come with both; the request table alone
-- decides what is listed.
create or replace function Sp_Normalization("ActionType" int, "ModuleId" int, "MerchantCode" text,
    "RoleName" text, "UserId" text, "StatusId" int, "UserRankId" int, "NormalizationRequestId" int default null)
returns table("NormalizationRequestId" int, "PaymentReferenceNumber" text, "AssessmentReferenceNumber" text,
    "ActualAmount" double precision, "AmountUsed" double precision, "Balance" double precision,
    "RequestedBy" text, "DateRequested" timestamp, "StatusId" int, "Status" text)
language sql as $$
    select n."NormalizationRequestId", n."PaymentReferenceNumber", n."AssessmentReferenceNumber",
        n."ActualAmount", n."AmountUsed", n."Balance", n."RequestedByName", n."DateRequested", n."StatusId",
        case n."StatusId" when 1 then 'Pending Validation' when 2 then 'Pending Authorization'
            when 3 then 'Authorized' when 4 then 'Approved' when 5 then 'Rejected' end
    from "Request"."NormalizationRequest" n
    where n."MerchantCode" = sp_normalization."MerchantCode"
        and (sp_normalization."RoleName" <> 'initiator' or n."CreatedBy" = sp_normalization."UserId")
        and (sp_normalization."StatusId" is null or n."StatusId" = sp_normalization."StatusId")
        and (sp_normalization."ActionType" <> 2 or n."NormalizationRequestId" = sp_normalization."NormalizationRequestId")
    order by n."DateRequested" desc
$$;

-- On the payment normalisation database:
-- The merchant's requests still awaiting approval for a payment that another request has already
-- normalised (approved) are closed as approved by the auto-reconciliation.
create or replace function Sp_AutoReconcileNormalizedPayment("MerchantCode" text)
returns void language plpgsql as $$
begin
    update "NormalisationRequests" p set "IsApproved" = true, "ApprovedBy" = 'Auto reconciliation',
        "ApprovedComments" = 'Payment already normalised', "ApprovedDate" = localtimestamp
    where p."MerchantCode" = sp_autoreconcilenormalizedpayment."MerchantCode" and p."IsApproved" is null
        and exists (select 1 from "NormalisationRequests" d
            where d."PaymentRefNumber" = p."PaymentRefNumber" and d."IsApproved");
end
$$;
-- On the payment normalisation database:

-- Payment splitting: Sp_PaymentSplitting, which PaymentSplittingRepository calls.
-- ActionType 1 (and 4): the merchant's splits awaiting approval, parents only (a rejected one,
-- IsApproved false, is left out; an approved one has left the table). ActionType 2: the same for
-- the one split "Id". Role, user, rank and module come with each call and do not narrow the list;
-- the code drops those the user has acted on. Id comes out in lower case because a parameter
-- already carries that name; Dapper matches column names in any case.
create or replace function Sp_PaymentSplitting("ActionType" int, "ModuleId" int, "MerchantCode" text,
    "RoleName" text, "UserId" text, "UserRankId" int, "Id" text default null)
returns table(id text, "ParentID" text, "PaymentRefNo" text, "ReceiptNo" text, "IcmaReceipt" text,
    "PayerId" text, "PayerName" text, "AmountPaid" numeric, "RevenueCode" text, "StatusId" int)
language sql as $$
    select t."Id", t."ParentID", t."PaymentRefNo", t."ReceiptNo", t."IcmaReceipt", t."PayerId",
        t."PayerName", t."AmountPaid", t."RevenueCode", t."StatusId"
    from "TempSplitReceipt" t
    where t."ParentID" is null and t."IsApproved" is distinct from false
        and t."MerchantCode" = sp_paymentsplitting."MerchantCode"
        and (sp_paymentsplitting."ActionType" <> 2 or t."Id" = sp_paymentsplitting."Id")
    order by t."CreatedOn" desc
$$;
