/*
 * Maps the tax-certificate side tables as EF Core sets and configures how certificates link to
 * their payment details and applications. Certificates, payment details and applications each use
 * TccNo as primary key, stored in a column named Tccno. Payment details and applications reuse
 * that key as a foreign key to the certificate with the same number. The other sets keep
 * convention-based mappings.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart;

namespace RevenueCompanion.Infrastructure.Persistence.Contexts
{
    public class TaxsmartContext : DbContext
    {
        public TaxsmartContext()
        {

        }

        public TaxsmartContext(DbContextOptions<TaxsmartContext> options) : base(options)
        {

        }
        public virtual DbSet<TaxCertificatePaymentDetail> TaxCertificatePaymentDetails { get; set; }
        public virtual DbSet<TaxCertificate> TaxCertificates { get; set; }
        public virtual DbSet<TccApplication> TccApplications { get; set; }
        public virtual DbSet<TaxPaymentAssessmentLog> TaxPaymentAssessmentLogs { get; set; }
        public virtual DbSet<Assessment> Assessments { get; set; }
        public virtual DbSet<PaymentNormalisation> PaymentNormalisation { get; set; }
        public virtual DbSet<PaymentLogDetail> PaymentLogDetails { get; set; }
        public virtual DbSet<PaymentLog> PaymentLogs { get; set; }
        public virtual DbSet<Eupglobalmaster> Eupglobalmasters { get; set; }


        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TaxCertificate>(entity =>
            {
                // HasColumnName points the TccNo property at the Tccno column, so queries use that
                // column name rather than the property name.
                entity.HasKey(e => e.TccNo);

                entity.Property(e => e.TccNo).HasColumnName("Tccno");
            });

            modelBuilder.Entity<TaxCertificatePaymentDetail>(entity =>
            {
                entity.HasKey(e => e.TccNo);

                entity.Property(e => e.TccNo).HasColumnName("Tccno");

                // The dependent's primary key is also its foreign key, so each certificate has at
                // most one payment-detail row even though the navigation is a collection; for
                // example, detail TccNo X joins only certificate X, and a second detail X would
                // break the key.
                entity.HasOne(d => d.TaxCertificate)
                    .WithMany(p => p.TaxCertificatePaymentDetails)
                    .HasForeignKey(d => d.TccNo)
                    .HasPrincipalKey(p => p.TccNo);
            });

            modelBuilder.Entity<TccApplication>(entity =>
            {
                entity.HasKey(e => e.TccNo);

                entity.Property(e => e.TccNo).HasColumnName("Tccno");

                entity.HasOne(d => d.TaxCertificate)
                    .WithMany(p => p.TccApplications)
                    .HasForeignKey(d => d.TccNo)
                    .HasPrincipalKey(p => p.TccNo);
            });
        }
    }
}
