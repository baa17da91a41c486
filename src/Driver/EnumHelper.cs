using System.ComponentModel.DataAnnotations;

namespace Driver
{
}
