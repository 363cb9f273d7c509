#!/usr/bin/env bash
# Builds and runs the tests against the SQL Server stand-in; exits non-zero when a test fails.
cd "$(dirname "$0")"
python3 stubs/sqlserver.py src/TelerikMvcApplication3/App_Data/Northwind.sql &
trap 'kill $!' EXIT
dotnet test tests/TelerikMvcApplication3.Tests
