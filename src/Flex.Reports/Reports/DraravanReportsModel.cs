/*
 * Entity Framework Core context for report data whose model is assembled by reflection rather than
 * by explicit mappings here. When the model is built, every public static method in this context's
 * assembly that takes exactly one ModelBuilder and returns ModelBuilder or a subtype is bound to a
 * delegate and called with the builder. This lets entity configuration live beside the entity
 * types. The context also exposes the report entity sets and two change-tracking helpers.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;

namespace Flex.Reports {
    public class DraravanReportsModel : DbContext {
        public DraravanReportsModel() {
        }

        public DraravanReportsModel(DbContextOptions<DraravanReportsModel> options)
            : base(options) {
        }

        /// <summary>
        /// Options supplied through the constructor take precedence, and ConnectionString is read
        /// only when nothing has configured the builder yet, as with the parameterless constructor.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) {
            if (!optionsBuilder.IsConfigured) {
                optionsBuilder.UseSqlServer(ConnectionString);
            }
            base.OnConfiguring(optionsBuilder);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder) {
            PrepareEntitiesViaReflection(modelBuilder);
        }

        /// <summary>
        /// A configuration method that throws is written to the console and skipped, so the
        /// remaining methods still run. A TypeLoadException raised during the scan ends discovery
        /// silently. Being virtual, this can be replaced by a derived context.
        /// </summary>
        protected virtual void PrepareEntitiesViaReflection(ModelBuilder modelBuilder) {
            Assembly assembly = GetType().Assembly;
            try {
                var modelType = typeof(ModelBuilder);
                var argumentTypes = new[] { modelType };
                foreach (Type type in assembly.GetTypes()) {
                    // The filter matches the EntitiesFunc signature exactly, so that
                    // CreateDelegate can bind each selected method. Methods with other parameters,
                    // or with return types not assignable to ModelBuilder, are never called.
                    foreach (MethodInfo methodInfo in type.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(p => p.GetParameters().Select(q => q.ParameterType).SequenceEqual(argumentTypes) && modelType.IsAssignableFrom(p.ReturnType))) {
                        try {
                            (Delegate.CreateDelegate(typeof(EntitiesFunc), methodInfo) as EntitiesFunc)?.Invoke(modelBuilder);
                        }
                        catch (Exception e) {
                            Console.WriteLine(e.Message);
                        }
                    }
                }
            }
            catch (TypeLoadException) {
            }
        }

        /// <summary>
        /// Shape every discovered configuration method must have: it receives the builder and
        /// returns it, allowing fluent chaining.
        /// </summary>
        private delegate ModelBuilder EntitiesFunc(ModelBuilder modelBuilder);

        public static string ConnectionString = "Data Source=.;Initial Catalog=DNAv7;Integrated Security=True;Persist Security Info=True;User ID=;Password=";

        /// <summary>
        /// True only when some tracked entry is pending insert, update or delete. Unchanged and
        /// Detached entries are ignored.
        /// </summary>
        public virtual bool HasChanges() =>
            ChangeTracker.Entries().Any(e => e.State == EntityState.Modified || e.State == EntityState.Added || e.State == EntityState.Deleted);

        public virtual EntityState StateOfEntry<T>(T value) where T : class => Entry(value).State;


        public virtual DbSet<Cardholder> Cardholders { get; set; }
        public virtual DbSet<Credential> Credentials { get; set; }
        public virtual DbSet<Company> Companies { get; set; }
        public virtual DbSet<Event> Events { get; set; }
        public virtual DbSet<Photo> Photos { get; set; }

        public virtual DbSet<EventDescription> EventDescriptions { get; set; }
        public virtual DbSet<EventGroup> EventGroups { get; set; }
        public virtual DbSet<CardholderGroup> CardholderGroups { get; set; }
        public virtual DbSet<CardholderType> CardholderTypes { get; set; }
        public virtual DbSet<CredentialType> CredentialTypes { get; set; }
        public virtual DbSet<AccessLevelGroup> AccessLevelGroups { get; set; }
    }
}
