/*
 * Declares parameterless void operations for getting, creating, updating and deleting sources.
 */
namespace Selroro.Payment.Interfaces
{
    public interface IPaymentSource
    {
        void GetSources();
        void CreateSource();
        void UpdateSource();
        void DeleteSOurce();
    }
}
