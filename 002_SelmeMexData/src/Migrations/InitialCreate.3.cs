using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SelmeMex.Data.Migrations
{
    public partial class InitialCreate : Migration
    {
    }
}
