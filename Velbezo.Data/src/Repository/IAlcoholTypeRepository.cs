/*
 * Contract for reading all drink categories, implemented by AlcoholTypeRepository.
 */
using Velbezo.Data.Entity;

namespace Velbezo.Data.Repository
{
	public interface IAlcoholTypeRepository
	{
		Task<List<AlcoholTypeEntity>> GetAll();
	}
}
