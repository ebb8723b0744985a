/*
 * Promotes a split payment from the temporary TempSplitReceipt table into SplitReceipt. The parent
 * row is mapped, marked approved by the current user and saved. Then each temp row whose ParentID
 * matches the parent's Id is mapped the same way and saved in a second batch. Children share the
 * parent's incremented authorization count and get reference numbers built from the parent's. Any
 * exception is logged and reported as false rather than rethrown.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Domain.Entities.PaymentSplitting;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;

namespace RevenueCompanionSuite.Infrastructure.Shared.Helpers
{
     internal class SplitPaymentHelper
    {
        private readonly ApplicationDbContext _context;
        private readonly IMapper _mapper;
        private readonly ILogger<string> _logger;
        private readonly IAuthenticatedUserService _authservice;
        public SplitPaymentHelper(ApplicationDbContext context, IMapper mapper, ILogger<string> logger, IAuthenticatedUserService authservice)
        {
            _context = context;
            _mapper = mapper;
            _logger = logger;    
            _authservice = authservice; 
        }

        public async Task<bool> AssignPaymentRefToChildrenPayment(string parentId)
        {
            try
            {
                // Looks up the temp parent by Id; awaiting WhenAll rethrows any query exception
                // into the catch below.
                var parent = _context.TempSplitReceipt.FirstOrDefaultAsync(x => x.Id == parentId);
                await Task.WhenAll(parent);

                if (parent.IsCompleted)
                {

                    SplitReceipt parentSplitReceipt = _mapper.Map<SplitReceipt>(parent.Result);
                    // Keeps a link back to the temp row so the approved record can be traced to
                    // its source.
                    parentSplitReceipt.TempSplitTableId = parent.Result.Id;
                    parentSplitReceipt.ApprovedBy = _authservice.UserId;
                    parentSplitReceipt.IsApproved = true;
                    parentSplitReceipt.StatusId = (int)PaymentProcessingStatus.Approved;
                    var noOfAuthorized = parent.Result.CountOfAuthorized;
                    // This approval counts as one more authorization: a temp CountOfAuthorized of
                    // 1 becomes 2, and every child gets the same 2.
                    parentSplitReceipt.CountOfAuthorized = noOfAuthorized + 1;
                    await _context.SplitReceipt.AddAsync(parentSplitReceipt);

                    // The parent is saved on its own first, and children are only copied if that
                    // save wrote at least one row; a failure after this point returns false, and
                    // the caller's transaction (ApprovePayment) then rolls the parent back.
                    if (await _context.SaveChangesAsync() > 0)
                    {
                       // Children are read only after the parent save has written rows, and are
                       // matched by the temp parent's Id.
                       var children= await _context.TempSplitReceipt.Where(x => x.ParentID == parentId).ToListAsync();
                         int count = 0;
                        foreach(var child in children)
                        {
                            SplitReceipt item = _mapper.Map<SplitReceipt>(child);
                            item.TempSplitTableId = child.Id;
                            item.CountOfAuthorized = noOfAuthorized + 1;
                            item.NoOfCheckersRequired = child.NoOfCheckersRequired;
                            // ApprovedOn uses the server's local time.
                            item.ApprovedOn = DateTime.Now;
                            item.CreatedBy = child.CreatedBy;
                            item.IsApproved = true;
                            item.StatusId = (int)PaymentProcessingStatus.Approved;
                            item.ApprovedBy = _authservice.UserId;
                            // Child references are numbered from 1 in query order, so a parent ref
                            // of "PR100" gives "PR100|1M", "PR100|2M".
                            item.PaymentRefNo = $"{parent.Result.PaymentRefNo}|{count+1}M";
                           await _context.SplitReceipt.AddAsync(item);
                            count++;

                        }

                        // The second save commits all queued children at once; with no children it
                        // still saves and returns true.
                        if(count == children.Count)
                        {
                           await _context.SaveChangesAsync();
                            return true;
                        }

                        return false;

                    }

                    return false;
                }

                return false;


            }

            catch (Exception ex)
            {

                // Errors are logged and turned into false, so callers see failures only through
                // the return value.
                _logger.LogError(ex.Message, "An error has occured on AssignPaymentRefToChildrenPayment");
                return false;   
            }
        }
    }
}
