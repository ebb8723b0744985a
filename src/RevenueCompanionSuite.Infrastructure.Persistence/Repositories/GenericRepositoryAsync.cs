/*
 * Gives basic reads and writes for any entity T of ApplicationDbContext through Set<T>(); every
 * write method saves at once, so each call is its own save.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;

namespace RevenueCompanionSuite.Infrastructure.Persistence.Repositories
{
    public class GenericRepositoryAsync<T> : IGenericRepositoryAsync<T> where T : class
    {
        private readonly ApplicationDbContext _dbContext;

        public GenericRepositoryAsync(ApplicationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public virtual async Task<T> GetByIdAsync(int id)
        {
            // FindAsync returns an already tracked entity without a query; otherwise it loads by
            // the int key and returns null if there is no match.
            return await _dbContext.Set<T>().FindAsync(id);
        }

        public async Task<IReadOnlyList<T>> GetPagedReponseAsync(int pageNumber, int pageSize)
        {
            // Page numbers start at 1: page 3 of size 10 skips 20 rows and takes 10, and the
            // results are untracked.
            return await _dbContext.Set<T>()
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();
        }

        public async Task<T> AddAsync(T entity)
        {
            await _dbContext.Set<T>().AddAsync(entity);
            await _dbContext.SaveChangesAsync();
            return entity;
        }

        public async Task UpdateAsync(T entity)
        {
            // Marks every property modified, so the whole row is written, and attaches the entity
            // if it was untracked.
            _dbContext.Entry(entity).State = EntityState.Modified;
            await _dbContext.SaveChangesAsync();
        }

        public async Task DeleteAsync(T entity)
        {
            _dbContext.Set<T>().Remove(entity);
            await _dbContext.SaveChangesAsync();
        }

        public async Task<IReadOnlyList<T>> GetAllAsync()
        {
            return await _dbContext.Set<T>().ToListAsync();
        }
    }
}
