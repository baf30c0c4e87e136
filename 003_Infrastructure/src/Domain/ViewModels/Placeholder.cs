using Domain.Exceptions;
using Domain.Services;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using Domain.Entities;

namespace Domain.ViewModels
{
}
