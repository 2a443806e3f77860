using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace SelmeMex.Data.Migrations;

[DbContext(typeof(DatabaseContext))]
[Migration("20260827190323_InitialCreate")]
public partial class InitialCreate : Migration;
