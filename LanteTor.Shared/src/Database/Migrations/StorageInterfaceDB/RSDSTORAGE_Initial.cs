/*
 * Creates and removes the PendingSyncItems table in the storage SQLite database. Up adds the table
 * with a Guid RecordID stored as TEXT, an integer DataType and a required SerializedData text
 * column; Down drops the table. BuildTargetModel describes the model as it stands after this step.
 * The attributes tie the migration to StorageInterfaceDBContext, and the migration id orders it
 * among that context's migrations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace LanteTor.Shared.Database.Migrations.StorageInterfaceDB
{
    [DbContext(typeof(StorageInterfaceDBContext))]
    [Migration("20200409130818_RSDSTORAGE_Initial")]
    public class RSDSTORAGE_Initial : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "PendingSyncItems",
                columns: table => new
                {
                    RecordID = table.Column<Guid>(type: "TEXT", nullable: false),
                    DataType = table.Column<int>(type: "INTEGER", nullable: false),
                    SerializedData = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // RecordID is the primary key, so inserting a second row with the same Guid
                    // fails.
                    table.PrimaryKey("PK_PendingSyncItems", x => x.RecordID);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "PendingSyncItems");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.3");

            modelBuilder.Entity("LanteTor.Database.Models.Storage.DB_PendingSyncItems", b =>
                {
                    // ValueGeneratedOnAdd means EF Core generates a Guid on insert when the key is
                    // left at Guid.Empty.
                    b.Property<Guid>("RecordID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<int>("DataType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SerializedData")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("RecordID");

                    b.ToTable("PendingSyncItems");
                });
#pragma warning restore 612, 618
        }
    }
}
