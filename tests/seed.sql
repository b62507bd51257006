DELETE FROM CRPTemplateMapping;
INSERT INTO CRPTemplateMapping VALUES ('ADD','G1','user1',101,'Margin','NSE'), ('DEL','G2','user2',102,'Exposure','BSE');
